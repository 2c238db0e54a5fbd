/*
 * Checks that CacheHelper calls its loader once per key until Clear, and that CacheFactory hands
 * back one helper per name.
 */
using System;
using System.Collections.Generic;
using CommonUtility;
using Xunit;

namespace Transfer.Tests
{
    /// <summary>
    /// CacheHelper loads each key once until cleared; CacheFactory keeps one helper per name.
    /// </summary>
    public class CacheTests
    {
        [Fact]
        public void CacheHelperLoadsEachKeyOnceUntilCleared()
        {
            List<int> loads = new List<int>();
            CacheHelper<int, string> cache = new CacheHelper<int, string>(key => { loads.Add(key); return "v" + key; });
            Assert.Equal("v1", cache.Get(1));
            Assert.Equal("v1", cache.Get(1));
            Assert.Equal("v2", cache.Get(2));
            cache.Clear();
            Assert.Equal("v1", cache.Get(1));
            // The loader log 1, 2, 1 shows that the second Get(1) was served from the cache and
            // that Clear forced a fresh load.
            Assert.Equal(new[] { 1, 2, 1 }, loads);
        }

        [Fact]
        public void CacheFactoryKeepsOneHelperPerName()
        {
            string name = Guid.NewGuid().ToString();
            int loads = 0;
            // The GUID name keeps this test off helpers that other tests created in the static
            // factory.
            CacheHelper<string, int> first = CacheFactory<string, int>.GetInstance(name, key => ++loads);
            CacheHelper<string, int> second = CacheFactory<string, int>.GetInstance(name, key => -1);
            // The second loader is ignored because the helper already exists, so -1 never appears.
            Assert.Same(first, second);
            Assert.Equal(1, second.Get("a"));
            Assert.Equal(1, first.Get("a"));

            CacheFactory<string, int>.Clear(name);
            // Clearing a name that is not registered must not throw.
            CacheFactory<string, int>.Clear("unknown " + name);
            Assert.Equal(2, first.Get("a"));
            Assert.NotSame(first, CacheFactory<string, int>.GetInstance("other " + name, key => 0));
        }
    }
}
