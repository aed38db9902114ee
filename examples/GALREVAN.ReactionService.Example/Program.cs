/*
 * Creates the reaction schema if it is absent, saves five reactions for one new application spread
 * over two objects, then prints the first object's reactions newest first. Each call builds a
 * fresh context through NewService, while all of them share one memory cache service.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.Communication.Business;
using GALREVAN.Communication.Business.Reactions.Models;
using GALREVAN.Communication.DB;
using GALREVAN.Communication.Entities;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Cache;
using System;

var options = new DbContextOptionsBuilder<CommunicationDbContext>()
    .UseNpgsql(Environment.GetEnvironmentVariable("COMMUNICATION_DB") ?? "Host=localhost;Username=postgres;Password=postgres;Database=communication")
    .Options;
new CommunicationDbContext(options).Database.EnsureCreated();
var cacheService = new MemoryCacheService();
ReactionService NewService() => new ReactionService(new CommunicationDbContext(options), cacheService);

var applicationId = Guid.NewGuid();
var objectIds = new[] { Guid.NewGuid(), Guid.NewGuid() };
// The index i % 2 sends i = 0, 2 and 4 to objectIds[0] and i = 1 and 3 to objectIds[1], so three
// reactions are expected on the first object.
for (var i = 0; i < 5; i++)
{
    await NewService().SaveAsync(applicationId, new ReactionEntity { ObjectId = objectIds[i % 2] }, new RequestUser { UserId = Guid.NewGuid() });
}

var page = await NewService().GetAllAsync(applicationId, new ReactionQueryModel { ObjectId = objectIds[0].ToString(), Sort = "CreatedOnDate desc" });
Console.WriteLine($"{page.TotalRecords} reactions on {objectIds[0]}:");
foreach (var reaction in page.Content)
{
    Console.WriteLine($"{reaction.CreatedOnDate:O} {reaction.Id}");
}
