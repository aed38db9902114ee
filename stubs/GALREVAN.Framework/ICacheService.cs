// Stand-in for the maker's unpublished GALREVAN.Framework.
using System;
using System.Threading.Tasks;

namespace GALREVAN.Framework.Cache
{
    public interface ICacheService
    {
        Task<T> GetOrCreate<T>(string key, Func<Task<T>> factory);
        void Remove(string key);
    }
}
