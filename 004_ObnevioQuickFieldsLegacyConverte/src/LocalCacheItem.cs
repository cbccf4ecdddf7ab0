/*
 * Pairs a file name with a refresh flag; holds no logic.
 */
namespace Obnevio.QuickFields.LegacyConverter
{
    internal class LocalCacheItem
    {
        public string Filename { get; set; }
        public bool NeedsRefresh { get; set; }
    }
}
