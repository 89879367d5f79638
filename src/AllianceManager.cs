/*
 * Lets callers fire a leave-alliance callback, which runs only when one is assigned.
 */
namespace PixelStarships
{
    public class AllianceManager
    {
        public delegate void LeaveAllianceDelegate();

        public LeaveAllianceDelegate leaveAllianceDelegate;

        public void LeaveAlliance()
        {
            leaveAllianceDelegate?.Invoke();
        }
    }
}
