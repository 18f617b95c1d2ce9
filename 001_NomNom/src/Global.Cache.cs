using LazyCache;

namespace NomNom
{
    public static partial class Global
    {
        /// <summary>
        /// Values kept while the program runs, e.g. the id of the item last added through the item-add window.
        /// </summary>
        public static IAppCache Cache { get; } = new CachingService();
    }
}
