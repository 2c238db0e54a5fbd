/*
 * Keeps a static registry of CacheHelper objects by string key, with one registry per K,T pair.
 * GetInstance creates a helper the first time a key is used and hands back that same helper
 * afterwards. Clear empties a registered helper without removing it from the registry.
 */
namespace CommonUtility
{
    using System.Collections.Generic;
    using Transfer.DataObjects;

    public class CacheFactory<K,T>
    {
        /// <summary>
        /// Being static in a generic class, each closed type such as CacheFactory&lt;string,int&gt;
        /// gets its own dictionary.
        /// </summary>
        private static Dictionary<string, CacheHelper<K,T>> Mapping = new Dictionary<string, CacheHelper<K, T>> ( );

        public static void Clear ( string key )
        {
            if ( Mapping == null )
                Mapping = new Dictionary<string ,CacheHelper<K,T>> ( ) ;
            
            lock ( Mapping )
            {
                if ( Mapping == null )
                    Mapping = new Dictionary<string, CacheHelper<K, T>> ( );
            
                // An unknown key is skipped, so clearing before any GetInstance for that key does
                // nothing.
                if ( Mapping.ContainsKey ( key ) )
                {
                    Mapping[key].Clear();
                }
            } 
        }

        /// <summary>
        /// A loader passed for a key that is already present is ignored; the helper keeps the first
        /// caller's delegate.
        /// </summary>
        public static CacheHelper<K,T> GetInstance ( string key ,GetCacheItem<K,T> GetCacheItemFunctionForNew )
        {
            if (Mapping == null)
                Mapping = new Dictionary<string, CacheHelper<K, T>>( );

            lock (Mapping)
            {
                if (Mapping == null)
                    Mapping = new Dictionary<string, CacheHelper<K, T>>( );

                if ( !Mapping.ContainsKey ( key ) )
                {
                    try
                    {
                        Mapping.Add ( key , new CacheHelper<K,T> ( GetCacheItemFunctionForNew ) );
                    }
                    catch ( System.ArgumentException )
                    {
                        //如果发现已经有了，则沿用现有的。
                    }
                }

                return Mapping[key] ;
            } 
        }
    }
}
