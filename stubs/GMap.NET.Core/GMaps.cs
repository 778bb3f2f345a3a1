// Stand-in for GMap.NET's GMaps tile manager (GMap.NET core library, not served): holds the access
// mode and the memory cache size. No tiles are fetched or cached.
namespace GMap.NET
{
    /// <summary>
    /// The map manager shared by all map controls.
    /// </summary>
    public class GMaps
    {
        public static readonly GMaps Instance = new GMaps();

        private GMaps()
        {
            Mode = AccessMode.ServerAndCache;
            MemoryCacheCapacity = 22;
        }

        /// <summary>
        /// Where tiles would come from.
        /// </summary>
        public AccessMode Mode { get; set; }

        /// <summary>
        /// Memory cache size in megabytes.
        /// </summary>
        public int MemoryCacheCapacity { get; set; }
    }
}
