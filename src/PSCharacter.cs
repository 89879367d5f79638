/*
 * Models a crew character loaded by XmlSerializer, plus values worked out from shared managers.
 * The design and the deployment check are computed again on every read. The body parts and the
 * equipped items are made once and kept in fields that serialisation skips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("Character")]
    public class PSCharacter : PSObject
    {
        [NonSerialized]
        private List<PSCharacterPart> _parts;
        [NonSerialized]
        protected List<PSItem> _equippedItems;
        private double _hp;

        [XmlAttribute] public int CharacterId { get; set; }
        [XmlAttribute] public int CharacterDesignId { get; set; }
        [XmlAttribute] public int ShipId { get; set; }
        [XmlIgnore]
        public virtual double Hp
        {
            get => _hp;
            set => _hp = value;
        }

        /// <summary>
        /// Hp as the server sends it, stored without the rules a subclass puts on Hp.
        /// </summary>
        [XmlAttribute("Hp")]
        public double StoredHp
        {
            get => _hp;
            set => _hp = value;
        }
        [XmlAttribute] public double MaxHp { get; set; }
        [XmlAttribute] public int Xp { get; set; }
        [XmlAttribute] public int Level { get; set; }
        /// <summary>
        /// Stays true when the XML has no IsAvailable attribute, because the initializer runs
        /// before the attributes are read.
        /// </summary>
        [XmlAttribute] public bool IsAvailable { get; set; } = true;
        [XmlAttribute] public DateTime AvailableDate { get; set; }
        [XmlAttribute] public DateTime DeploymentEndDate { get; set; }
        [XmlAttribute] public bool IsDonated { get; set; }
        [XmlAttribute] public int TrainingDesignId { get; set; }
        [XmlAttribute] public DateTime TrainingEndDate { get; set; }
        [XmlAttribute] public int Fatigue { get; set; }

        /// <summary>
        /// These public fields have no XmlAttribute, so XmlSerializer writes them as child
        /// elements.
        /// </summary>
        public CharacterStats currentStats = new CharacterStats();
        public CollectionBonus collectionBonus = new CollectionBonus();
        public List<int> EquippedItemIds = new List<int>();

        [XmlIgnore]
        public CharacterStatus characterStatus;

        /// <summary>
        /// True once SharedManager's current time reaches DeploymentEndDate; an unset date is
        /// DateTime.MinValue, so it always counts as expired.
        /// </summary>
        [XmlIgnore]
        public bool DeploymentExpired => DeploymentEndDate <= Singleton<SharedManager>.Instance.CurrentTime();

        /// <summary>
        /// Scans the CharacterManager list on every read and gives null when no design has this
        /// CharacterDesignId.
        /// </summary>
        [XmlIgnore]
        public CharacterDesign CharacterDesign =>
            SingletonManager<CharacterManager>.Instance.characterDesigns.Find(design => design.CharacterDesignId == CharacterDesignId);

        [XmlIgnore]
        public List<PSCharacterPart> parts
        {
            get
            {
                if (_parts == null)
                {
                    var characterParts = SingletonManager<CharacterManager>.Instance.characterParts;
                    // Built in head, body, leg order. A part id with no match leaves null in its
                    // place, and a missing design makes this throw.
                    _parts = new[] { CharacterDesign.HeadPartId, CharacterDesign.BodyPartId, CharacterDesign.LegPartId }
                        .Select(id => characterParts.Find(part => part.CharacterPartId == id)).ToList();
                }
                return _parts;
            }
        }

        [XmlIgnore]
        public virtual List<PSItem> EquippedItems
        {
            // Never returns null: an empty list is made on the first read, and again after null
            // was assigned.
            get => _equippedItems ?? (_equippedItems = new List<PSItem>());
            set => _equippedItems = value;
        }

        [XmlIgnore]
        public virtual PSItem[] Items => EquippedItems.ToArray();
    }
}
