/*
 * Holds mission designs in a list; the lookup by id scans it linearly and returns the first match,
 * or null.
 */
using System.Collections.Generic;

namespace PixelStarships
{
    public class MissionManager
    {
        public List<MissionDesign> missionDesigns = new List<MissionDesign>();

        public MissionDesign GetMissionDesignById(int missionDesignId)
        {
            return missionDesigns.Find(missionDesign => missionDesign.MissionDesignId == missionDesignId);
        }
    }
}
