/*
 * Listing options for reactions: ObjectId arrives as text, and Sort is an expression such as
 * "CreatedOnDate desc".
 */
namespace GALREVAN.Communication.Business.Reactions.Models
{
    public class ReactionQueryModel
    {
        public int? PageSize { get; set; }
        public int? CurrentPage { get; set; }
        public string ObjectId { get; set; }
        public string Sort { get; set; }
    }
}
