/*
 * Reads XML server replies into game records and writes them back, then checks the computed
 * properties the records expose. This covers promotions, mission events, sales, stickers and
 * battle crew, plus two small animation components. Fixed strings go through LoadFromText,
 * Deserialize and DeserializeList. The computed-property tests seed the singleton managers and the
 * shared ship first, because those lookups read them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PixelStarships.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PixelStarships.Tests
{
    public class RecordTests : World
    {
        /// <summary>
        /// Each container reads its root element and repeated child elements into a list. Enum
        /// attributes are read by name, and ISO dates become DateTime.
        /// </summary>
        [Fact]
        public void ServerRepliesAreReadIntoRecords()
        {
            Assert.Equal(new[] { 4, 5 }, TrainingDesignContainer.LoadFromText(
                "<TrainingDesigns><TrainingDesign TrainingDesignId='4'/><TrainingDesign TrainingDesignId='5'/></TrainingDesigns>").trainingDesigns.Select(t => t.TrainingDesignId));
            Assert.Equal(7, AchievementContainer.LoadFromText("<Achievements><Achievement AchievementDesignId='7'/></Achievements>").achievements.Single().AchievementDesignId);
            Assert.Equal(3, AllianceContainer.LoadFromText("<Alliances><Alliance AllianceId='3'/></Alliances>").Alliances.Single().AllianceId);
            Assert.Equal("35", AnimationContainer.LoadFromText(Program.Animations).animations[3].SpriteIds.Split(',')[1]);
            Assert.Equal(12, ResearchContainer.LoadFromText("<Researches><Research ResearchDesignId='12'/></Researches>").allResearch.Single().ResearchDesignId);
            PSPromotionDesign promotion = PromotionDesignContainer.LoadFromText(
                "<PromotionDesigns><PromotionDesign PromotionDesignId='9' PromotionType='Bundle' FromDate='2026-01-02T03:04:05'/></PromotionDesigns>").promotionDesigns.Single();
            Assert.Equal((9, PromotionType.Bundle, new DateTime(2026, 1, 2, 3, 4, 5)), (promotion.PromotionDesignId, promotion.PromotionType, promotion.FromDate));
            PSSale sale = SaleContainer.LoadFromText("<Sales><Sale SaleId='2' SaleStatus='Sold' CurrencyType='Gas' StatusDate='2026-05-01T10:00:00'/></Sales>").allSales.Single();
            Assert.Equal((2, SaleStatus.Sold, CurrencyType.Gas), (sale.SaleId, sale.SaleStatus, sale.CurrencyType));
            // The characters template is formatted with the current time; the first character is
            // expected to have ATK 3 and the second to be unavailable.
            List<PSMainCharacter> characters = CharacterCollection<PSMainCharacter>.LoadFromText(string.Format(Program.Characters, DateTime.Now)).characters;
            Assert.Equal((3d, false), (characters[0].currentStats.ATK, characters[1].IsAvailable));

            Assert.Equal("boom", PSObject.Deserialize<PSServerMessage>("<PSServerMessage errorMessage='boom'/>").Message);
            Assert.Equal(8, PSObject.Deserialize<UserLogin>("<UserLogin accessToken='t' UserId='8'/>").UserId);
            Assert.Equal("true", PSObject.Deserialize<PSActivateItem>("<ActivateItem result='ok' success='true'/>").success);
            Assert.Equal(new[] { 1, 2 }, PSObject.DeserializeList<PSSale>("<ArrayOfPSSale><PSSale SaleId='1'/><PSSale SaleId='2'/></ArrayOfPSSale>").Select(s => s.SaleId));
        }

        /// <summary>
        /// A non-numeric id, the wrong root element and truncated XML each raise
        /// InvalidOperationException from the container loaders. DeserializeList on an unclosed
        /// root is only required to throw something.
        /// </summary>
        [Fact]
        public void MalformedRepliesThrow()
        {
            Assert.Throws<InvalidOperationException>(() => SaleContainer.LoadFromText("<Sales><Sale SaleId='x'/></Sales>"));
            Assert.Throws<InvalidOperationException>(() => TrainingDesignContainer.LoadFromText("<Achievements/>"));
            Assert.Throws<InvalidOperationException>(() => CharacterCollection<PSCharacter>.LoadFromText("<Characters><Character"));
            Assert.ThrowsAny<Exception>(() => PSObject.DeserializeList<PSSale>("<ArrayOfPSSale>"));
        }

        /// <summary>
        /// Serialize writes the record under its XML element name with no namespace declaration and
        /// enums by name, so the output reads back through Deserialize. Description lists are
        /// joined with "|".
        /// </summary>
        [Fact]
        public void RecordsAreWrittenBackAsXml()
        {
            string xml = new PSSale { SaleId = 4, SaleStatus = SaleStatus.OnSale, CurrencyType = CurrencyType.Mineral }.Serialize();
            Assert.StartsWith("<Sale ", xml);
            Assert.DoesNotContain("xmlns", xml);
            Assert.Contains("SaleStatus=\"OnSale\"", xml);
            PSSale sale = PSObject.Deserialize<PSSale>(xml);
            Assert.Equal((4, SaleStatus.OnSale, CurrencyType.Mineral), (sale.SaleId, sale.SaleStatus, sale.CurrencyType));
            Assert.Contains("StartDescription=\"a|b\"", new PSMissionEvent { StartDescriptionTexts = new List<string> { "a", "b" } }.Serialize());
        }

        /// <summary>
        /// Descriptions split on "|", and an empty attribute gives an empty list. Rewards parse as
        /// type:id with an optional xN quantity, so "starbux:100" gets quantity 1. MissionDesign is
        /// looked up in MissionManager by id, returning the same instance.
        /// </summary>
        [Fact]
        public void MissionEventReadsDescriptionsRewardsAndDesign()
        {
            SingletonManager<MissionManager>.Instance.missionDesigns = new List<MissionDesign> { new MissionDesign { MissionDesignId = 6 } };
            PSMissionEvent missionEvent = PSObject.Deserialize<PSMissionEvent>(
                "<MissionEvent MissionDesignId='6' StartDescription='a|b' EndDescription='' MissionEventType='Battle' RequirementType='LessThan' RewardString='item:55x2|starbux:100'/>");
            Assert.Equal(new[] { "a", "b" }, missionEvent.StartDescriptionTexts);
            Assert.Empty(missionEvent.EndDescriptionTexts);
            Assert.Equal((MissionEventType.Battle, RequirementType.LessThan), (missionEvent.MissionEventType, missionEvent.RequirementType));
            Assert.Equal(new[] { "item 55 2", "starbux 100 1" }, missionEvent.RewardItems.Select(r => $"{r.ResourceType} {r.ResourceId} {r.Quantity}"));
            Assert.Same(SingletonManager<MissionManager>.Instance.missionDesigns[0], missionEvent.MissionDesign);
        }

        /// <summary>
        /// "Nope" falls back to MissionEventType.None, while "1" is accepted for RequirementType.
        /// Lower-case "bundle" is not matched, giving None, and an unknown sale status gives
        /// Unknown.
        /// </summary>
        [Fact]
        public void UnknownEnumNamesFallBack()
        {
            var missionEvent = new PSMissionEvent { MissionEventTypeString = "Nope", RequirementTypeString = "1" };
            Assert.Equal((MissionEventType.None, RequirementType.GreaterThanOrEqual), (missionEvent.MissionEventType, missionEvent.RequirementType));
            Assert.Equal(PromotionType.None, new PSPromotionDesign { PromotionTypeString = "bundle" }.PromotionType);
            Assert.Equal(SaleStatus.Unknown, new PSSale { SaleStatusString = "Gone" }.SaleStatus);
        }

        /// <summary>
        /// The icon sprite follows IconSpriteId when it changes. An empty FromDateString gives the
        /// configured OriginDate but still reads back as empty. A set FromDate is written to whole
        /// seconds, dropping the 800 ms. A null reward string gives no rewards. The points come
        /// only from the "purchaseRewardPoints&gt;N" form: "&gt;=" or a missing requirement gives
        /// 0.
        /// </summary>
        [Fact]
        public void PromotionOfferReadsRewardsSpritesPointsAndDates()
        {
            var promotion = new PSPromotionDesign { RewardString = "item:3x4", IconSpriteId = 5, RequirementString = "purchaseRewardPoints>500", FromDateString = "" };
            Assert.Equal(4, promotion.Rewards.Single().Quantity);
            Assert.Equal("sprite5", promotion.IconSprite.SpriteKey);
            promotion.IconSpriteId = 6;
            Assert.Equal("sprite6", promotion.IconSprite.SpriteKey);
            Assert.Equal(500, promotion.RequiredPromotionPoints);
            Assert.Equal(SingletonManager<Configuration>.Instance.OriginDate, promotion.FromDate);
            Assert.Equal(string.Empty, promotion.FromDateString);
            promotion.FromDate = new DateTime(2026, 3, 4, 5, 6, 7, 800);
            Assert.Equal("2026-03-04T05:06:07", promotion.FromDateString);
            promotion.RewardString = null;
            Assert.Empty(promotion.Rewards);
            Assert.Equal(0, new PSPromotionDesign { RequirementString = "purchaseRewardPoints>=500" }.RequiredPromotionPoints);
            Assert.Equal(0, PSObject.Deserialize<PSPromotionDesign>("<PSPromotionDesign/>").RequiredPromotionPoints);
        }

        /// <summary>
        /// The user has activated promotions 2 and 7 and holds 600 points. Available needs all
        /// three: the required promotion is among the activated ones or is 0, the points exceed the
        /// requirement (600 &gt; 500 passes, &gt; 700 fails), and ToDate has not passed.
        /// </summary>
        [Fact]
        public void PromotionIsAvailableOnlyWhenAllThreeConditionsHold()
        {
            DateTime now = Singleton<SharedManager>.Instance.CurrentTime();
            var user = new PSUser { ActivatedPromotions = "2,7", PurchaseRewardPoints = 600 };
            Func<int, string, int, bool> available = (required, requirement, toDays) => new PSPromotionDesign
            {
                RequiredPromotionDesignId = required, RequirementString = requirement, FromDate = now.AddDays(-1), ToDate = now.AddDays(toDays)
            }.IsAvailable(user, ship);
            Assert.True(available(7, "purchaseRewardPoints>500", 1));
            Assert.True(available(0, "", 1));
            Assert.False(available(3, "purchaseRewardPoints>500", 1));
            Assert.False(available(7, "purchaseRewardPoints>700", 1));
            Assert.False(available(7, "purchaseRewardPoints>500", -1));
        }

        /// <summary>
        /// Scale is clamped to 0.2 through 5, so 10 becomes 5 and 0 becomes 0.2. Setting ItemDesign
        /// writes its id back, and null writes 0.
        /// </summary>
        [Fact]
        public void StickerClampsScaleAndLooksUpItsDesign()
        {
            var sticker = new PSSticker { itemDesignId = 2, Scale = 10f };
            Assert.Equal(5f, sticker.Scale);
            sticker.Scale = 0f;
            Assert.Equal(0.2f, sticker.Scale);
            Assert.Equal(21, sticker.ItemDesign.ImageSpriteId);
            sticker.ItemDesign = SingletonManager<ItemManager>.Instance.GetItemDesignByID(3);
            Assert.Equal(3, sticker.itemDesignId);
            sticker.ItemDesign = null;
            Assert.Equal(0, sticker.itemDesignId);
        }

        /// <summary>
        /// The defaults give Xp 300 at level 2, which the level-up tests treat as eligible.
        /// </summary>
        private PSBattleCharacter BattleCharacter(int xp = 300, int level = 2)
        {
            return new PSBattleCharacter { CharacterDesignId = 1, ShipId = 1, Xp = xp, Level = level, MaxHp = 100 };
        }

        /// <summary>
        /// Without a current battle the character finds the shared ship by ShipId. Once a battle is
        /// set, the ship with that id inside the battle is returned instead.
        /// </summary>
        [Fact]
        public void BattleCrewFindsItsShipAndLevelsUp()
        {
            PSBattleCharacter character = BattleCharacter();
            Assert.Same(ship, character.PSShip);
            Assert.True(character.CanLevelUp);
            var battleShip = new PSShip { ShipId = 1, ShipDesign = new ShipDesign { ShipLevel = 1 } };
            SingletonManager<BattleManager>.Instance.currentBattle = new PSBattle { Ships = { battleShip } };
            Assert.Same(battleShip, BattleCharacter().PSShip);
        }

        /// <summary>
        /// Each case breaks one condition: Xp 299 is too little, a design MaxCharacterLevel of 2
        /// blocks a level-2 character, and ship level 0 blocks levelling. The maximum is reset to
        /// 40 so only the ship level fails in the last case.
        /// </summary>
        [Fact]
        public void BattleCrewCannotLevelUpWhenAnyConditionFails()
        {
            Assert.False(BattleCharacter(xp: 299).CanLevelUp);
            SingletonManager<CharacterManager>.Instance.characterDesigns[0].MaxCharacterLevel = 2;
            Assert.False(BattleCharacter().CanLevelUp);
            SingletonManager<CharacterManager>.Instance.characterDesigns[0].MaxCharacterLevel = 40;
            ship.ShipDesign.ShipLevel = 0;
            Assert.False(BattleCharacter().CanLevelUp);
        }

        /// <summary>
        /// Hp 150 is capped to MaxHp 100. With a 100% resurrect bonus the first read of Resurrect
        /// succeeds and the second fails, so it fires once per character.
        /// </summary>
        [Fact]
        public void BattleCrewHpIsCappedAndResurrectsOnce()
        {
            PSBattleCharacter character = BattleCharacter();
            character.Hp = 150;
            Assert.Equal(100, character.Hp);
            character.collectionBonus.resurrectHpPercentage = 100;
            SingletonManager<BattleManager>.Instance.currentBattle = new PSBattle { RandomSeed = 3 };
            Assert.True(character.Resurrect);
            Assert.False(character.Resurrect);
        }

        /// <summary>
        /// Ids are resolved against the ship's items in id order; 99 has no item and is dropped.
        /// Setting EquippedItems rewrites the ids. Items follows later additions to PSBattleItems,
        /// since the collection is observable.
        /// </summary>
        [Fact]
        public void BattleCrewEquippedItemsFollowTheirIds()
        {
            ship.Items = new List<PSItem> { new PSItem { ItemId = 10 }, new PSItem { ItemId = 11 } };
            PSBattleCharacter character = BattleCharacter();
            character.EquippedItemIds = new List<int> { 11, 99, 10 };
            Assert.Equal(new[] { 11, 10 }, character.EquippedItems.Select(item => item.ItemId));
            character.EquippedItems = new List<PSItem> { ship.Items[0] };
            Assert.Equal(new[] { 10 }, character.EquippedItemIds);

            character.PSBattleItems = new ObservableCollection<PSBattleItem> { new PSBattleItem { ItemId = 1 } };
            Assert.Single(character.Items);
            character.PSBattleItems.Add(new PSBattleItem { ItemId = 2 });
            Assert.Equal(new[] { 1, 2 }, character.Items.Select(item => item.ItemId));
        }

        /// <summary>
        /// With lifetime 0.5 the object survives four frames and is destroyed within the next
        /// three.
        /// </summary>
        [Fact]
        public void AutoDestroyRemovesItsObjectOnlyAfterItsDelay()
        {
            var gameObject = new GameObject("Timed");
            gameObject.AddComponent<TimedLife>().lifetime = 0.5f;
            Frames(4);
            Assert.True(gameObject != null);
            Frames(3);
            Assert.True(gameObject == null);
        }

        /// <summary>
        /// The arrow copies its parent's red on creation. Over 0.1-second frames with x scale 2, it
        /// moves out to x 6 and back to 0, reaching 0 again at samples 7 and 15, one cycle every
        /// eight frames.
        /// </summary>
        [Fact]
        public void CircleArrowTakesItsParentsColourAndSlidesOutAndBack()
        {
            var circle = new GameObject("Circle", typeof(RectTransform), typeof(Image));
            circle.GetComponent<Image>().color = Color.red;
            var arrow = new GameObject("Arrow", typeof(RectTransform), typeof(Image));
            arrow.transform.parent = circle.transform;
            arrow.transform.localScale = new Vector3(2f, 1f, 1f);
            arrow.AddComponent<CharacterCircleArrowAnimator>();
            Assert.Equal(Color.red, arrow.GetComponent<Image>().color);
            var xs = new List<float>();
            for (int i = 0; i < 17; i++)
            {
                EngineHost.Frame(0.1f);
                xs.Add(arrow.transform.position.x);
            }
            Assert.Equal(6f, xs.Max(), 3);
            Assert.Equal(0f, xs.Min(), 3);
            Assert.Equal(0f, xs[7], 3);
            Assert.Equal(0f, xs[15], 3);
        }
    }
}
