/*
 * Describes a promotion whose settings arrive as XML attributes, and decides whether a user can
 * see it. RewardString is parsed into Rewards when it is set. The three sprites are fetched lazily
 * from SpriteManager and fetched again when their id no longer matches. FromDate and ToDate keep
 * whole seconds only, and Configuration.OriginDate stands for an unset date, which is written as
 * an empty attribute and read back from one. IsAvailable combines the prerequisite promotion, the
 * requirement expression and the date window.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Linq;

namespace PixelStarships
{
	public class PSPromotionDesign: PSObject
	{
		[NonSerialized][XmlIgnore]public SpriteDesign _iconSprite;
		[NonSerialized][XmlIgnore]public SpriteDesign _sprite;
		[NonSerialized][XmlIgnore]public SpriteDesign _backgroundSprite;
		[NonSerialized][XmlIgnore]public string _rewardString;
		[NonSerialized]private DateTime _fromDate;
		[NonSerialized]private DateTime _toDate;

		[XmlAttribute] public int PromotionDesignId;
		[XmlAttribute] public int RequiredPromotionDesignId;
		[XmlAttribute] public string Name;
		[XmlAttribute] public string Title;
		[XmlAttribute] public string SubTitle;
		[XmlAttribute] public string Description;
		[XmlAttribute] public int PurchaseMask;
		[XmlIgnore] public PSResourceGroup[] Rewards;
		[XmlAttribute] public int XPBonusPercentage;
		[XmlAttribute] public int StarbuxBonusPercentage;
		[XmlAttribute] public int ResourceConversionDiscountPercentage;
		[XmlAttribute] public int SpeedUpDiscountPercentage;
		[XmlAttribute] public int RewardStoreDiscountPercentage;
		[XmlAttribute] public int ExtraCrewDraws;
		[XmlAttribute] public int Flags;
		[XmlAttribute] public int OrderIndex;
		[XmlAttribute] public int IconSpriteId;
		[XmlAttribute] public int SpriteId;
		[XmlAttribute] public int BackgroundSpriteId;
		[XmlAttribute] public string RequirementString;

		[XmlIgnore] 
		public PromotionType PromotionType { get; set; }
		[XmlAttribute("PromotionType")]
		public string PromotionTypeString
		{
			get { return PromotionType.ToString(); }
			set { PromotionType = !Enum.IsDefined(typeof(PromotionType), value) ? PromotionType.None : (PromotionType)Enum.Parse(typeof(PromotionType), value); }
		}

		[XmlAttribute]
		public string RewardString
		{
			get
			{
				return _rewardString;
			}
			set
			{ 
				_rewardString = value;
				// Parses on every assignment, including null or empty values, unlike the
				// RewardString setter of PSMissionEvent.
				Rewards = SharedManager.ParseRewardStrings (_rewardString);
			}
		}

		[XmlIgnore]
		public SpriteDesign IconSprite
		{
			get 
			{
				// Comparing the ids means a changed IconSpriteId is picked up on the next read,
				// and a null lookup result is fetched again each time.
				if (_iconSprite == null || IconSpriteId != _iconSprite.SpriteId)
				{
					_iconSprite =  SingletonManager<SpriteManager>.Instance.GetSpriteById(IconSpriteId);
				}
				return _iconSprite;
			}
		}

		[XmlIgnore]
		public SpriteDesign Sprite
		{
			get 
			{
				if (_sprite == null || SpriteId != _sprite.SpriteId)
				{
					_sprite = SingletonManager<SpriteManager>.Instance.GetSpriteById(SpriteId);
				}
				return _sprite;
			}
		}

		[XmlIgnore]
		public SpriteDesign BackgroundSprite
		{
			get 
			{
				if (_backgroundSprite == null || BackgroundSpriteId != _backgroundSprite.SpriteId)
				{
					_backgroundSprite =  SingletonManager<SpriteManager>.Instance.GetSpriteById(BackgroundSpriteId);
				}
				return _backgroundSprite;
			}
		}

		public int RequiredPromotionPoints
		{
			get
			{
				int requiredPromotionPoints = 0;
				// "purchaseRewardPoints>500" splits into "purchaseRewardPoints" and "500", giving
				// 500. With ">=500" the last part is "=500", TryParse fails, and the result is 0.
				if (!string.IsNullOrEmpty (RequirementString) && RequirementString.Contains ("purchaseRewardPoints"))
				{
					string[] requirementParts = RequirementString.Split ('>');
					Int32.TryParse (requirementParts.Last (), out requiredPromotionPoints);
				}
				return requiredPromotionPoints;
			}
		}

		[XmlIgnore]
		public DateTime FromDate
		{
			get 
			{
				return _fromDate;
			}
			set 
			{
				// Rebuilding from the date and time fields drops milliseconds and smaller ticks
				// and leaves the Kind as Unspecified.
				_fromDate = new DateTime (value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second);
			}
		}

		[XmlAttribute("FromDate")]
		public string FromDateString
		{
			get
			{
				// OriginDate is written as an empty attribute, and the setter turns an empty
				// attribute back into OriginDate.
				if (FromDate == SingletonManager<Configuration>.Instance.OriginDate)
					return string.Empty;
				
				return XmlConvert.ToString (FromDate, "yyyy-MM-ddTHH:mm:ss");
			}
			// Unspecified mode keeps the written clock time as it is, without converting it to
			// local or UTC time.
			set { FromDate = !string.IsNullOrEmpty(value) ? XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Unspecified): SingletonManager<Configuration>.Instance.OriginDate; }
		}

		[XmlIgnore]
		public DateTime ToDate
		{
			get 
			{
				return _toDate;
			}
			set 
			{
				_toDate = new DateTime (value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second);
			}
		}

		[XmlAttribute("ToDate")]
		public string ToDateString
		{
			get 
			{
				if (ToDate == SingletonManager<Configuration>.Instance.OriginDate)
					return string.Empty;

				return XmlConvert.ToString(ToDate, "yyyy-MM-ddTHH:mm:ss"); 
			}
			set { ToDate = !string.IsNullOrEmpty(value) ? XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Unspecified): SingletonManager<Configuration>.Instance.OriginDate; }
		}

		public PSPromotionDesign ()
		{
		}

		public bool IsAvailable(PSUser user, PSShip ship)
		{
			// ActivatedPromotions is a comma-separated id list such as "3,7". Entries are compared
			// as exact text, so " 7" with a leading space does not match 7.
			string[] avalPromos = user.ActivatedPromotions.Split (new char[]{ ',' });
			// An id of 0 means the promotion has no prerequisite promotion.
			bool isNestedPromoAvailable = RequiredPromotionDesignId == 0 || (RequiredPromotionDesignId != 0 && avalPromos.Contains (RequiredPromotionDesignId.ToString ()));
			bool isValid = ExpressionHelper.EvaluateExpression (ship, user, RequirementString);
			// Both bounds are exclusive: at exactly FromDate or exactly ToDate the promotion is
			// unavailable.
			bool isValidDate = FromDate < Singleton<SharedManager>.Instance.CurrentTime (false) && ToDate > Singleton<SharedManager>.Instance.CurrentTime (false);

			// All three checks have already run, so EvaluateExpression is called even when the
			// prerequisite or the date check has failed.
			return isNestedPromoAvailable && isValid && isValidDate;
		}
	}

}
