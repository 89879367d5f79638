namespace PixelStarships
{
    /// <summary>
    /// AutoDestroy set by its lifetime.
    /// </summary>
    public class TimedLife : AutoDestroy
    {
        public float lifetime
        {
            get => delayTime;
            set => delayTime = value;
        }
    }
}
