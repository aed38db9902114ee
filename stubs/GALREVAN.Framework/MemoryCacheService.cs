// Stand-in for the maker's unpublished GALREVAN.Framework.
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Threading.Tasks;

namespace GALREVAN.Framework.Cache
{
    public class MemoryCacheService : ICacheService
    {
        private readonly IMemoryCache _memoryCache = new MemoryCache(new MemoryCacheOptions());

        public Task<T> GetOrCreate<T>(string key, Func<Task<T>> factory)
        {
            return _memoryCache.GetOrCreateAsync(key, entry => factory());
        }

        public void Remove(string key)
        {
            _memoryCache.Remove(key);
        }
    }
}
