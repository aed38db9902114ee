// Stand-in for the maker's unpublished GALREVAN.Framework.
using System.Collections.Generic;

namespace GALREVAN.Framework.Common
{
    public class Pagination<T>
    {
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public int TotalRecords { get; set; }
        public List<T> Content { get; set; }
    }
}
