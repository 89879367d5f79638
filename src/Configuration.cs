using System;

namespace PixelStarships
{
    public class Configuration
    {
        /// <summary>
        /// The date that stands for "no date" in server replies.
        /// </summary>
        public DateTime OriginDate = new DateTime(2016, 1, 1);
    }
}
