using System;
using System.Collections.Generic;

namespace CommonUtility
{
    /// <summary>
    /// 缓存帮助类
    /// </summary>
    /// <typeparam name="K"></typeparam>
    /// <typeparam name="T"></typeparam>
    public class CacheHelper<K, T>
    {
        /// <summary>
        /// 获取缓存项of(K,T)
        /// </summary>
        public GetCacheItem<K, T> GetCacheItem;

        /// <summary>
        /// 映射of(K,T)
        /// </summary>
        public Dictionary<K, T> Mapping = new Dictionary<K, T>();

        /// <summary>
        /// 信构造
        /// </summary>
        /// <param name="GetCacheItemFunction"></param>
        public CacheHelper(GetCacheItem<K, T> GetCacheItemFunction)
        {
            // The loader is stored and runs only on a cache miss inside Get, while the lock on
            // Mapping is held. Loads for different keys therefore run one after another.
            GetCacheItem = GetCacheItemFunction;
        }

        /// <summary>
        /// 清理对象
        /// </summary>
        public void Clear()
        {
            // The dictionary is created with the helper, so Clear works before any Get has run.
            if (Mapping == null)
            {
                Mapping = new Dictionary<K, T>();
            }

            lock (Mapping)
            {
                if (Mapping != null)
                {
                    Mapping.Clear();
                }
            }
        }

        /// <summary>
        /// 获取一个缓存
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public T Get(K key)
        {
            if (Mapping == null)
            {
                Mapping = new Dictionary<K, T>();
            }

            lock (Mapping)
            {
                if (Mapping == null)
                {
                    Mapping = new Dictionary<K, T>();
                }

                try
                {
                    // A found key returns the cached value without calling the loader again, so
                    // each key is loaded once until Clear.
                    if (Mapping.ContainsKey(key))
                    {
                        return Mapping[key];
                    }
                    else
                    {
                        // The key is added only after GetCacheItem returns. If the loader throws,
                        // nothing is stored and its exception reaches the caller.
                        Mapping.Add(key, GetCacheItem(key));
                    }
                }
                catch (ArgumentException) when (Mapping.ContainsKey(key))
                {
                }

                // Reached only after a miss. It returns the value just stored by Add.
                return Mapping[key];
            }
        }
    }
}
