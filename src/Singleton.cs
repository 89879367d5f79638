namespace PixelStarships
{
    /// <summary>
    /// One lazily made instance per type, whichever derived name reaches it.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T _instance;

        public static T Instance => _instance ?? (_instance = new T());
    }
}
