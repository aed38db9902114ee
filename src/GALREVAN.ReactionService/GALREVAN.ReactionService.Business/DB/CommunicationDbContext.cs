/*
 * Entity Framework Core context over the Reactions table; the provider and connection come from
 * the options the caller builds.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.Communication.Entities;

namespace GALREVAN.Communication.DB
{
    public class CommunicationDbContext : DbContext
    {
        public CommunicationDbContext(DbContextOptions<CommunicationDbContext> options) : base(options)
        {
        }

        public DbSet<ReactionEntity> Reactions { get; set; }
    }
}
