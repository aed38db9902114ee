/*
 * Integration tests that run ReactionService against a PostgreSQL database named by
 * COMMUNICATION_DB or a local default. Each test instance draws its own application id, so rows
 * that other tests or earlier runs left in the shared database do not change its counts. Every
 * helper call builds a new service over a new context, but all of them reuse one static memory
 * cache for the whole run.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.Communication.Business.Reactions.Models;
using GALREVAN.Communication.DB;
using GALREVAN.Communication.Entities;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Cache;
using System;
using System.Threading.Tasks;
using Xunit;

namespace GALREVAN.Communication.Business.Tests
{
    public class ReactionServiceTests
    {
        private static readonly DbContextOptions<CommunicationDbContext> _options = new DbContextOptionsBuilder<CommunicationDbContext>()
            .UseNpgsql(Environment.GetEnvironmentVariable("COMMUNICATION_DB") ?? "Host=localhost;Username=postgres;Password=postgres;Database=communication")
            .Options;
        private static readonly MemoryCacheService _cacheService = new MemoryCacheService();
        private readonly Guid _applicationId = Guid.NewGuid();
        private readonly RequestUser _actor = new RequestUser { UserId = Guid.NewGuid() };

        /// <summary>
        /// Runs once before the class is first used; EnsureCreated does nothing if the database
        /// already exists.
        /// </summary>
        static ReactionServiceTests()
        {
            new CommunicationDbContext(_options).Database.EnsureCreated();
        }

        private static ReactionService NewService()
        {
            return new ReactionService(new CommunicationDbContext(_options), _cacheService);
        }

        /// <summary>
        /// With no argument, the reaction points at Guid.Empty.
        /// </summary>
        private Task<ReactionEntity> Create(Guid objectId = default)
        {
            return NewService().SaveAsync(_applicationId, new ReactionEntity { ObjectId = objectId }, _actor);
        }

        private Task<ReactionEntity> Get(Guid id)
        {
            return NewService().GetAsync(_applicationId, id);
        }

        /// <summary>
        /// Passes only when the call throws an ArgumentException whose message is exactly
        /// "ReactionNotFound".
        /// </summary>
        private static async Task AssertNotFound(Task call)
        {
            Assert.Equal("ReactionNotFound", (await Assert.ThrowsAsync<ArgumentException>(() => call)).Message);
        }

        [Fact]
        public async Task SaveAsync_CreatesUpdatesAndRejectsUnknown()
        {
            var reaction = await Create();
            Assert.Equal(_applicationId, reaction.ApplicationId);
            Assert.Equal(_actor.UserId, reaction.CreatedByUserId);
            Assert.NotEqual(default, reaction.CreatedOnDate);

            // The reads before and after the update go through the same shared cache service, so
            // the later read must still show the new LastModifiedByUserId.
            await Get(reaction.Id);
            await NewService().SaveAsync(_applicationId, reaction, _actor);
            Assert.Equal(_actor.UserId, (await Get(reaction.Id)).LastModifiedByUserId);
            // The reaction belongs to _applicationId, so saving it under another application id is
            // expected to fail as not found.
            await AssertNotFound(NewService().SaveAsync(Guid.NewGuid(), reaction, _actor));
        }

        [Fact]
        public async Task GetAsync_ReturnsSavedOrNull()
        {
            var reaction = await Create();
            Assert.NotNull(await Get(reaction.Id));
            // A lookup under a foreign application id yields null rather than throwing, unlike
            // save and delete.
            Assert.Null(await NewService().GetAsync(Guid.NewGuid(), reaction.Id));
        }

        [Fact]
        public async Task GetAllAsync_FiltersSortsAndPages()
        {
            var objectId = Guid.NewGuid();
            var oldest = await Create(objectId);
            await Create(objectId);
            await Create(objectId);
            await Create();
            // Same object but another application; no count under _applicationId may include it.
            await NewService().SaveAsync(Guid.NewGuid(), new ReactionEntity { ObjectId = objectId }, _actor);

            // 4 = three reactions on objectId plus one on Guid.Empty; the foreign application's
            // row is left out.
            Assert.Equal(4, (await NewService().GetAllAsync(_applicationId, new ReactionQueryModel())).TotalRecords);
            // Three rows match, sorted newest first; page 2 of size 2 skips (2 - 1) * 2 = 2 rows
            // and keeps only the oldest.
            var page = await NewService().GetAllAsync(_applicationId, new ReactionQueryModel { ObjectId = objectId.ToString(), Sort = "CreatedOnDate desc", PageSize = 2, CurrentPage = 2 });
            Assert.Equal(3, page.TotalRecords);
            Assert.Equal(oldest.Id, Assert.Single(page.Content).Id);
        }

        [Fact]
        public async Task DeleteAsync_RemovesThenRejectsUnknown()
        {
            var reaction = await Create();
            await Get(reaction.Id);
            await NewService().DeleteAsync(_applicationId, reaction.Id);
            Assert.Null(await Get(reaction.Id));
            // A second delete of the same id is expected to throw, not to succeed silently.
            await AssertNotFound(NewService().DeleteAsync(_applicationId, reaction.Id));
        }

        [Fact]
        public async Task DeleteManyAsync_RemovesAllOrNone()
        {
            var first = await Create();
            var second = await Create();
            // One id exists and one does not; the call must throw and delete nothing, which the
            // next line checks.
            await AssertNotFound(NewService().DeleteManyAsync(_applicationId, new[] { first.Id, Guid.NewGuid() }));
            Assert.NotNull(await Get(first.Id));

            // When every id exists, the call returns true and removes them all.
            Assert.True(await NewService().DeleteManyAsync(_applicationId, new[] { first.Id, second.Id }));
            Assert.Null(await Get(first.Id));
            Assert.Null(await Get(second.Id));
        }
    }
}
