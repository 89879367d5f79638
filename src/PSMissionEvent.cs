/*
 * Holds one mission event as read from XML attributes, together with the data derived from those
 * attributes. Lists and enums are kept in XmlIgnore properties, and string wrapper properties
 * convert them to and from the attribute text when XmlSerializer reads or writes. MissionDesign is
 * fetched from MissionManager by MissionDesignId on first read and then cached. Setting
 * RewardString parses it through SharedManager into RewardItems, so RewardItems only reflects the
 * last non-empty reward string assigned.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

namespace PixelStarships
{
	[XmlRoot("MissionEvent")]
	[Serializable]
	public class PSMissionEvent : PSObject 
	{
		public const string ALL_MISSIONEVENTS_CACHE = "allMissionEvents";

		[NonSerialized]
		private MissionDesign _missionDesign;
		[XmlIgnore]
		public MissionDesign MissionDesign
		{
			get 
			{
				// The design is fetched once and kept, so a later change to MissionDesignId is not
				// seen; a null lookup result is retried on the next read.
				if (_missionDesign == null)
					_missionDesign = SingletonManager<MissionManager>.Instance.GetMissionDesignById(MissionDesignId);
				return _missionDesign;
			}
		}
										 
		[XmlAttribute] public int MissionEventId { get; set; }
		[XmlAttribute] public int MissionDesignId { get; set; }
		[XmlAttribute] public int RewardItemQuantity1 { get; set; }
		[XmlAttribute] public int RewardItemQuantity2 { get; set; }
		[XmlAttribute] public int PercentWeight { get; set; }

		[XmlIgnore]
		public List<string> StartDescriptionTexts { get; set; }
		[XmlAttribute]
		public string StartDescription
		{
			get 
			{ 
				// Joins the texts with '|' between them: ["a","b"] gives "a|b", and a null list
				// gives an empty string.
				string joinedString = string.Empty;
				if (StartDescriptionTexts != null)
				{
					for (int i = 0; i < StartDescriptionTexts.Count; i++)
					{
						joinedString += StartDescriptionTexts[i] + (i == StartDescriptionTexts.Count - 1 ? string.Empty : "|");
					}
				}
				return joinedString;
			}
			set 
			{
				// The reverse of the getter: "a|b" gives ["a","b"] and an empty string gives an
				// empty list, while a null value reaches Split and throws.
				StartDescriptionTexts = (value != string.Empty) ? value.Split('|').ToList() : new List<string>();
			}
		}

		[XmlIgnore]
		public List<string> EndDescriptionTexts { get; set; }
		[XmlAttribute]
		public string EndDescription
		{
			get 
			{ 
				string joinedString = string.Empty;
				if (EndDescriptionTexts != null)
				{
					for (int i = 0; i < EndDescriptionTexts.Count; i++)
					{
						joinedString += EndDescriptionTexts[i] + (i == EndDescriptionTexts.Count - 1 ? string.Empty : "|");
					}
				}
				return joinedString;
			}
			set
			{ 
				// Same '|' convention as StartDescription, so "x|y" round-trips to ["x","y"].
				EndDescriptionTexts = (value != string.Empty) ? value.Split('|').ToList() : new List<string>();
			}
		}

		[XmlAttribute] public int TimeLimit { get; set; }
		[XmlAttribute] public int StarbuxReward { get; set; }
		[XmlAttribute] public bool IsSinglePlay { get; set; }
		[XmlIgnore] public MissionEventType MissionEventType { get; set; }
		[XmlAttribute("MissionEventType")]
		public string MissionEventTypeString
		{
			get { return MissionEventType.ToString (); }
			// Names not defined in MissionEventType, including numeric text such as "1", map to
			// None instead of making Enum.Parse throw.
			set { MissionEventType = !Enum.IsDefined (typeof(MissionEventType), value) ? MissionEventType.None : (MissionEventType)Enum.Parse (typeof(MissionEventType), value); }
		}
		[XmlIgnore] public RequirementType RequirementType { get; set; }
		[XmlAttribute("RequirementType")]
		public string RequirementTypeString
		{
			get { return RequirementType.ToString (); }
			// Undefined names map to GreaterThanOrEqual rather than to a None value.
			set { RequirementType = !Enum.IsDefined (typeof(RequirementType), value) ? RequirementType.GreaterThanOrEqual : (RequirementType)Enum.Parse (typeof(RequirementType), value); }
		}
		[XmlAttribute] public int RequirementArgument { get; set; }
		
		[NonSerialized]
		private string _eventXmlString; 
		[XmlAttribute]
		public string EventXmlString
		{
			get { return _eventXmlString; }
			set 
			{ 
				_eventXmlString = value;
				if (_eventXmlString != null && _eventXmlString != string.Empty)
				{
				}
			}
		}
		[XmlAttribute] public string Title { get; set; }
		[XmlAttribute] public int ParentMissionEventId { get; set; }
		[XmlAttribute("BackgroundId")] public int BackgroundDesignId { get; set; }
		[XmlAttribute] public int StartAnimationId { get; set; }
		[XmlAttribute] public int ShipId { get; set; }
		[XmlAttribute] public int EndAnimationId { get; set; }
		[XmlAttribute] public int RewardItemDesignId1 { get; set; }
		[XmlAttribute] public int RewardItemDesignId2 { get; set; }
		[XmlAttribute] public int CharacterDesignId { get; set; }
		[XmlAttribute] public int RoomDesignId { get; set; }
		[XmlAttribute] public int BackgroundSpriteId { get; set; }

		[NonSerialized]
		private string _rewardString;
		[NonSerialized]
		private List<PSResourceGroup> _rewardItems = new List<PSResourceGroup> ();
		[XmlAttribute]
		public string RewardString
		{
			get { return _rewardString; }
			set 
			{ 
				_rewardString = value;
				// A null or empty reward string leaves RewardItems as it was rather than clearing
				// it.
				if (!string.IsNullOrEmpty (_rewardString))
				{
					PSResourceGroup[] resourceGroups = SharedManager.ParseRewardStrings (_rewardString);
					RewardItems = resourceGroups.ToList ();
				}
			}
		}
		[XmlIgnore]
		public List<PSResourceGroup> RewardItems
		{
			get { return _rewardItems; }
			set { _rewardItems = value;}
		}
		[XmlAttribute] public string RequirementString { get; set; }
		[XmlAttribute] public string CostString { get; set; }
	}
}
