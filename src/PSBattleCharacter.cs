/*
 * Wraps a character for battle, working out its ship on first use and keeping the items array
 * cached. The cache is rebuilt whenever the battle item collection changes. Hp is capped at MaxHp,
 * and a resurrection bonus can succeed at most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Xml.Serialization;

namespace PixelStarships
{
	[Serializable, XmlRoot("Character")]
	public class PSBattleCharacter : PSCharacter, CharacterInterface
	{
		[NonSerialized]
		private PSShip _psShip;

		private ObservableCollection<PSBattleItem> _PSBattleItems;
		private PSItem[] _Items;

		[XmlIgnore]
		public PSShip PSShip
		{
			get
			{
				if (this._psShip == null)
				{
					// When no battle is running and a test ship exists, the test ship is used.
					// Otherwise the ship is found by ShipId in the current battle, so that path
					// needs currentBattle to be set.
					if (SingletonManager<BattleManager>.Instance.currentBattle == null && SingletonManager<ShipManager>.Instance.TestPlayerShip != null)
					{
						this._psShip = SingletonManager<ShipManager>.Instance.TestPlayerShip;
					}
					else
					{
						this._psShip = SingletonManager<BattleManager>.Instance.currentBattle.GetBattleShipForID(ShipId);
					}
				}
				return this._psShip;
			}
		}

		[XmlIgnore]
		public bool CanLevelUp
		{
			get
			{
				// For example, a level 4 character needs enough Xp for level 5, a design
				// MaxCharacterLevel of at least 5, and ship level times LEVELS_PER_SHIP of at
				// least 5.
				bool xpNeededMet = Xp >= SingletonManager<CharacterManager>.Instance.GetXPRequired(Level + 1, this.CharacterDesign.Rarity);
				bool maxLevelRespected = (Level + 1 <= this.CharacterDesign.MaxCharacterLevel);
				bool shipLeveled = (Level + 1 <= this.PSShip.ShipDesign.ShipLevel * CharacterManager.LEVELS_PER_SHIP);
				return xpNeededMet && maxLevelRespected && shipLeveled;
			}
		}


		[XmlIgnore]
		public override double Hp
		{
			get
			{
				return base.Hp;
			}

			set
			{
				base.Hp = value;

				// The value is stored first and then capped, so with MaxHp 100, setting 130 stores
				// 100.
				if (value > MaxHp)
				{
					base.Hp = MaxHp;
				}
			}
		}

		// returns true only the first time
		[XmlIgnore]
		public bool Resurrect
		{
			get
			{
				// The roll is compared against the bonus percentage, so a value of 30 succeeds
				// when the roll comes out below 30.
				if (collectionBonus.resurrectHpPercentage > 0
					&& SingletonManager<BattleManager>.Instance.GetRandomNumber(SingletonManager<BattleManager>.Instance.currentFrame, SingletonManager<BattleManager>.Instance.currentBattle.RandomSeed, 100) < collectionBonus.resurrectHpPercentage)
				{
					this.collectionBonus.resurrectHpPercentage = 0;
					return true;
				}
				return false;
			}
		}


		[XmlIgnore]
		public override List<PSItem> EquippedItems
		{
			get
			{
				// The list is built once from EquippedItemIds. Ids the ship cannot find are
				// skipped, and the setter rewrites the ids to match the new list.
				if (_equippedItems == null)
				{
					_equippedItems = new List<PSItem>();
					foreach (int itemId in EquippedItemIds.ToArray())
					{
						PSItem psItem = this.PSShip.GetItemByItemId(itemId);
						if (psItem != null)
						{
							_equippedItems.Add(psItem);
						}
					}
				}
				return _equippedItems;
			}
			set
			{
				_equippedItems = value;
				EquippedItemIds.Clear();
				for (int i = 0; i < _equippedItems.Count; i++)
				{
					EquippedItemIds.Add(_equippedItems[i].ItemId);
				}
			}
		}


		[XmlArray("Items"), XmlArrayItem("Item")]
		public ObservableCollection<PSBattleItem> PSBattleItems
		{
			get
			{
				return this._PSBattleItems;
			}
			set
			{
				this._PSBattleItems = value;
				// The handler clears the cached Items array whenever items are added to or removed
				// from this collection.
				this._PSBattleItems.CollectionChanged += Items_CollectionChanged;
			}
		}


		[XmlIgnore]
		public override PSItem[] Items
		{
			get
			{
				if (this._Items == null)
				{
					// Each battle item is cast to PSItem, and the array is kept until the
					// collection changes.
					this._Items = this.PSBattleItems.Cast<PSItem>().ToArray();
				}
				return this._Items;
			}
		}


		public void SetShip(PSShip newShip)
		{
			// A ship set here stops the PSShip getter from looking one up.
			this._psShip = newShip;
		}

		/// Make sure to clear the cached value if a PSItem is added or removed to the collection.
		private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this._Items = null;
		}
	}
}
