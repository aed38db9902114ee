// Stand-in for the maker's unpublished GALREVAN.Framework.
using System;

namespace GALREVAN.Framework.Business
{
    public class RequestUser
    {
        public Guid UserId { get; set; }
    }
}
