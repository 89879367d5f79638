/*
 * Defines five character states; Stand is 0, so an unset status reads as Stand.
 */
namespace PixelStarships
{
    public enum CharacterStatus
    {
        Stand, Move, Lift, Attack, Action
    }
}
