/*
 * Holds a Battle element's random seed and ships; GetBattleShipForID returns the first ship with
 * that ShipId, or null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("Battle")]
    public class PSBattle : PSObject
    {
        [XmlAttribute] public int RandomSeed { get; set; }

        public List<PSShip> Ships = new List<PSShip>();

        public PSShip GetBattleShipForID(int shipId)
        {
            return Ships.Find(ship => ship.ShipId == shipId);
        }
    }
}
