/*
 * Declares no members, so SingletonManager<T>.Instance resolves to the static member inherited
 * from Singleton<T> for the same T.
 */
namespace PixelStarships
{
    public class SingletonManager<T> : Singleton<T> where T : class, new()
    {
    }
}
