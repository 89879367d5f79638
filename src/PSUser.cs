using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("User")]
    public class PSUser : PSObject
    {
        /// <summary>
        /// Ids of the promotions the user has activated, comma separated.
        /// </summary>
        [XmlAttribute] public string ActivatedPromotions { get; set; } = string.Empty;
        [XmlAttribute] public int PurchaseRewardPoints { get; set; }
    }
}
