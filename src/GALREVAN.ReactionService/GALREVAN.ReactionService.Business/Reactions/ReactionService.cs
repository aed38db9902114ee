/*
 * Stores reactions through an Entity Framework context, and every query filters on the application
 * id. Single reads go through a cache keyed by application and reaction id, while paged reads
 * always go to the database. Each write first saves to the database and then removes the
 * reaction's cache entry and one shared master key.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.Communication.Business.Reactions.Models;
using GALREVAN.Communication.DB;
using GALREVAN.Communication.Entities;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Cache;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.Communication.Business
{
    public class ReactionService : IReactionService
    {
        /// <summary>
        /// Start of every cache key. For example, application a and reaction r give "Reaction-a-r".
        /// </summary>
        private const string CachePrefix = "Reaction-";
        private readonly CommunicationDbContext _dataContext;
        private readonly ICacheService _cacheService;

        public ReactionService(CommunicationDbContext dataContext, ICacheService cacheService)
        {
            _dataContext = dataContext;
            _cacheService = cacheService;
        }

        /// <summary>
        /// Fills in a page size of 20 and page 1 when they are null, writing these back into the
        /// caller's query model.
        /// </summary>
        public virtual async Task<Pagination<ReactionEntity>> GetAllAsync(Guid applicationId, ReactionQueryModel queryModel)
        {
            queryModel.PageSize ??= 20;
            queryModel.CurrentPage ??= 1;

            var items = _dataContext.Reactions.Where(q => q.ApplicationId == applicationId);

            if (!string.IsNullOrWhiteSpace(queryModel.ObjectId))
            {
                // Compares the stored id's string form with the supplied text, so only an exact
                // string match is returned.
                items = items.Where(q => q.ObjectId.ToString().Equals(queryModel.ObjectId));
            }

            return await items.GetPagedAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, queryModel.Sort);
        }

        /// <summary>
        /// On a cache miss, the factory loads the reaction from the database. The result is null
        /// when no row matches both ids.
        /// </summary>
        public virtual async Task<ReactionEntity> GetAsync(Guid applicationId, Guid id)
        {
            var cacheKey = BuildCacheKey(applicationId, id);

            return await _cacheService.GetOrCreate(cacheKey, async () =>
            {
                return await _dataContext.Reactions.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
            });
        }

        /// <summary>
        /// An empty Id means insert: a new id, both timestamps, the application and the creator are
        /// set. Any other Id is an update of a row that must already exist in this application.
        /// </summary>
        public virtual async Task<ReactionEntity> SaveAsync(Guid applicationId, ReactionEntity reaction, RequestUser actor)
        {
            if (reaction.Id == Guid.Empty)
            {
                reaction.Id = Guid.NewGuid();
                reaction.CreatedOnDate = DateTime.UtcNow;
                reaction.ApplicationId = applicationId;
                reaction.CreatedByUserId = actor.UserId;
                reaction.LastModifiedOnDate = DateTime.UtcNow;

                await _dataContext.Reactions.AddAsync(reaction);
            }
            else
            {
                // An id that belongs to a different application counts as not found, so the update
                // is refused.
                var exists = await _dataContext.Reactions.AnyAsync(x => x.ApplicationId == applicationId && x.Id == reaction.Id);
                if (!exists)
                {
                    throw new ArgumentException(IReactionService.Message_ReactionNotFound);
                }

                // Update marks every property as modified, so the creation fields on the passed
                // object are written exactly as supplied.
                reaction.ApplicationId = applicationId;
                reaction.LastModifiedOnDate = DateTime.UtcNow;
                reaction.LastModifiedByUserId = actor.UserId;

                _dataContext.Reactions.Update(reaction);
            }

            await _dataContext.SaveChangesAsync();
            // Runs only after the save succeeds, so a failed save leaves the cache as it was.
            InvalidateCache(applicationId, reaction.Id);

            return reaction;
        }

        public virtual async Task<ReactionEntity> DeleteAsync(Guid applicationId, Guid id)
        {
            // Loads the row first so that a missing id raises the not-found error instead of a
            // concurrency failure.
            var Reaction = await _dataContext.Reactions.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);

            if (Reaction == null)
            {
                throw new ArgumentException(IReactionService.Message_ReactionNotFound);
            }

            _dataContext.Reactions.Remove(Reaction);

            await _dataContext.SaveChangesAsync();
            InvalidateCache(applicationId, Reaction.Id);

            return Reaction;
        }

        public virtual async Task<bool> DeleteManyAsync(Guid applicationId, Guid[] deleteIds)
        {
            // Any missing id throws before SaveChangesAsync, so the transaction is disposed
            // uncommitted and nothing is deleted. An empty array commits nothing and returns true.
            using var transaction = _dataContext.Database.BeginTransaction();
            try
            {
                foreach (var id in deleteIds)
                {
                    var Reaction = await _dataContext.Reactions.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
                    if (Reaction == null)
                    {
                        throw new ArgumentException(IReactionService.Message_ReactionNotFound);
                    }
                    _dataContext.Reactions.Remove(Reaction);
                    // Cache entries are removed before the save. If the save fails later, they are
                    // simply reloaded from the database on the next read.
                    InvalidateCache(applicationId, id);
                }
                await _dataContext.SaveChangesAsync();
                transaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // Not-found and database errors both reach the caller as ArgumentException. Only
                // the message is kept, not the original type or stack trace.
                throw new ArgumentException(ex.Message);
            }
        }

        private void InvalidateCache(Guid applicationId, Guid id)
        {
            var cacheKey = BuildCacheKey(applicationId, id);
            var masterCacheKey = BuildCacheMasterKey();
            _cacheService.Remove(cacheKey);
            _cacheService.Remove(masterCacheKey);
        }
        private string BuildCacheKey(Guid applicationId, Guid id)
        {
            return CachePrefix + applicationId + "-" + id.ToString();
        }

        /// <summary>
        /// A single key shared by all applications. It is cleared on every write, whichever
        /// reaction changed.
        /// </summary>
        private string BuildCacheMasterKey()
        {
            return CachePrefix + "*";
        }
    }
}
