/*
 * One stored reaction, tied to an application and to the object it reacts to; the tests expect
 * saving to fill its audit fields.
 */
using System;

namespace GALREVAN.Communication.Entities
{
    public class ReactionEntity
    {
        public Guid Id { get; set; }
        public Guid ApplicationId { get; set; }
        public Guid ObjectId { get; set; }
        public DateTime CreatedOnDate { get; set; }
        public Guid? CreatedByUserId { get; set; }
        public DateTime LastModifiedOnDate { get; set; }
        public Guid? LastModifiedByUserId { get; set; }
    }
}
