/*
 * Places an item design as a sticker at a position with a bounded scale, looking up the design
 * lazily by id and keeping the id in step when a design is assigned.
 */
using System.Xml.Serialization;

namespace PixelStarships
{
	public class PSSticker
	{
		public int itemDesignId;
		public float xPos;
		public float yPos;
		private ItemDesign _itemDesign;
		private float _scale = 1F;

		public PSSticker () { }

		public float Scale
		{
			get { return _scale;}
			// Keeps the scale within 0.2 to 5, so 10 becomes 5 and 0.1 becomes 0.2.
			set { _scale = UnityEngine.Mathf.Clamp (value, 0.2F, 5F);}
		}
		public ItemDesign ItemDesign
		{
			get { 
				if (_itemDesign == null)
					_itemDesign = SingletonManager<ItemManager>.Instance.GetItemDesignByID (itemDesignId);
				return _itemDesign;
			}
			set { 
				_itemDesign = value; 
				itemDesignId = _itemDesign != null ? _itemDesign.ItemDesignId : 0;
			}
		}
	}
}
