/*
 * Declares no members, so TempSingleton<T>.Instance resolves to Singleton<T>'s member for the same
 * T.
 */
namespace PixelStarships
{
    public class TempSingleton<T> : Singleton<T> where T : class, new()
    {
    }
}
