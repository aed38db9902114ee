/*
 * Declares the contract for storing and reading reactions within one application: fetch one by id,
 * page through them, save, and delete one or many, each call scoped by an application id.
 */
using GALREVAN.Communication.Business.Reactions.Models;
using GALREVAN.Communication.Entities;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using System;
using System.Threading.Tasks;

namespace GALREVAN.Communication.Business
{
    public interface IReactionService
    {
        /// <summary>
        /// Message text used for the ArgumentException thrown when no reaction with the given id
        /// exists in the given application.
        /// </summary>
        public const string Message_ReactionNotFound = "ReactionNotFound";
        Task<ReactionEntity> GetAsync(Guid applicationId, Guid id);
        Task<Pagination<ReactionEntity>> GetAllAsync(Guid applicationId, ReactionQueryModel queryModel);
        Task<ReactionEntity> SaveAsync(Guid applicationId, ReactionEntity reaction, RequestUser actor);
        Task<ReactionEntity> DeleteAsync(Guid applicationId, Guid id);
        Task<bool> DeleteManyAsync(Guid applicationId, Guid[] deleteIds);
    }
}
