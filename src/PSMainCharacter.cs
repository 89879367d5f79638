using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    /// <summary>
    /// A crew member of the player's own ship: its ship, level-up rule and battle items are those
    /// of a battle character.
    /// </summary>
    [Serializable, XmlRoot("Character")]
    public class PSMainCharacter : PSBattleCharacter
    {
    }
}
