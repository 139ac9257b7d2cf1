/*
 * Cache key strings: CacheIdKey appends IdKey, giving $ParserCacheIdKey.
 */
namespace DnDotNet.Tools
{
    class Constants
    {
        public const string CacheKey = "$ParserCache";
        public const string CacheIdKey = CacheKey + "IdKey";
    }
}
