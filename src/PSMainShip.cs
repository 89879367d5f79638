/*
 * Extends PSShip under the same Ship root name, adding a list of PSMainCharacter entries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("Ship")]
    public class PSMainShip : PSShip
    {
        public List<PSMainCharacter> PSMainCharacters = new List<PSMainCharacter>();
    }
}
