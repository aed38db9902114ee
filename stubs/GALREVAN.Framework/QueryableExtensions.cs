// Stand-in for the maker's unpublished GALREVAN.Framework.
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;

namespace GALREVAN.Framework.DB.Extensions
{
    public static class QueryableExtensions
    {
        public static async Task<Pagination<T>> GetPagedAsync<T>(this IQueryable<T> query, int currentPage, int pageSize, string sort)
        {
            if (!string.IsNullOrWhiteSpace(sort))
            {
                query = query.OrderBy(sort);
            }

            return new Pagination<T>
            {
                CurrentPage = currentPage,
                PageSize = pageSize,
                TotalRecords = await query.CountAsync(),
                Content = await query.Skip((currentPage - 1) * pageSize).Take(pageSize).ToListAsync()
            };
        }
    }
}
