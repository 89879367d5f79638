using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    /// <summary>
    /// An item as a battle reply lists it under its character.
    /// </summary>
    [Serializable]
    [XmlRoot("Item")]
    public class PSBattleItem : PSItem
    {
    }
}
