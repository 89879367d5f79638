/*
 * Drives a CharacterUIEntity for the first crew member of the shared test ship through display,
 * bar, merge, input, wandering, tinting, death, equipment, timer, alliance and bubble behaviour,
 * checking sprite names, colours, alphas and positions. The constructor sets the character's Xp to
 * 300 before building the view, so every test starts from a crew member who has earned a level.
 * Most checks call a view method and then inspect Unity components directly. Timed effects are
 * checked after Frames(n), so each expected value depends on how many frames are allowed before
 * the assertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PixelStarships.PetEntities;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace PixelStarships.Tests
{
    /// <summary>
    /// Each test gets a fresh instance, so the fields below hold one character, its view and the
    /// room it was placed in.
    /// </summary>
    public class CrewViewTests : World
    {
        private readonly PSMainCharacter character;
        private readonly CharacterUIEntity view;
        private readonly RoomEntity room;

        public CrewViewTests()
        {
            character = ship.PSMainCharacters[0];
            // Xp 300 is what makes the level-up icon visible and the bar read "LV:2" at full fill
            // in ShowsItsCrewMember.
            character.Xp = 300;
            // The room is kept so the death test can check the view has left its character list.
            view = Crew<CharacterUIEntity>(character, out room);
        }

        /// <summary>
        /// Null-conditional, so a part with no sprite yields null rather than throwing.
        /// </summary>
        private static string SpriteOf(GameObject gameObject) => gameObject.GetComponent<Image>().sprite?.name;

        private string BarText => view.barText.GetComponent<Text>().text;

        /// <summary>
        /// The three parts are expected in order, with parts[2] also carrying its own border
        /// sprite; the bar colour comes from the "elite" preset.
        /// </summary>
        [Fact]
        public void ShowsItsCrewMember()
        {
            Frames(1);
            view.UpdateUI();
            Assert.Equal(new[] { "sprite1", "sprite3", "sprite5" }, view.parts.Select(part => SpriteOf(part.gameObject)));
            Assert.Equal("sprite6", SpriteOf(view.parts[2].border));
            Assert.Equal(new Vector2(15f, 24f), view.container.GetComponent<RectTransform>().sizeDelta);
            Assert.Equal("SuperPowerNone", SpriteOf(view.superPowerIcon));
            Assert.Equal("characterLevelUpSign", SpriteOf(view.levelUpIcon));
            Assert.True(view.levelUpIcon.activeSelf);
            Assert.Equal("LV:2", BarText);
            Assert.Equal(1f, view.bar.GetComponent<Image>().fillAmount);
            Assert.Equal(Singleton<SharedManager>.Instance.colorPresets["elite"], view.barText.GetComponent<Text>().color);
        }

        /// <summary>
        /// In battle the bar shows Hp divided by 100, so Hp 5 reads "0.05" with fill 0.005 and Hp
        /// 1000 reads "10.0". Outside battle it shows the stat chosen by sortType: ATK gives "3" on
        /// an opaque bar, while a zero WPN gives "0" with bar alpha 0. In LevelXp mode, Xp 150
        /// fills a quarter of the bar.
        /// </summary>
        [Fact]
        public void BarShowsHpInBattleAndTheStatOfTheSortType()
        {
            view.InBattle = true;
            character.Hp = 5;
            view.UpdateUI();
            Assert.Equal("0.05", BarText);
            Assert.Equal(0.005f, view.bar.GetComponent<Image>().fillAmount, 5);
            character.Hp = 1000;
            view.UpdateUI();
            Assert.Equal("10.0", BarText);

            view.InBattle = false;
            view.sortType = SortType.ATK;
            view.UpdateUI();
            Assert.Equal(("3", 1f), (BarText, view.bar.GetComponent<Image>().color.a));
            view.sortType = SortType.WPN;
            view.UpdateUI();
            Assert.Equal(("0", 0f), (BarText, view.bar.GetComponent<Image>().color.a));
            view.sortType = SortType.LevelXp;
            character.Xp = 150;
            view.UpdateUI();
            Assert.Equal(0.25f, view.bar.GetComponent<Image>().fillAmount);
        }

        /// <summary>
        /// Every Rarity value must have a preset keyed by its lower-cased name, or the dictionary
        /// lookup throws.
        /// </summary>
        [Fact]
        public void BarTextTakesTheColourOfTheRarity()
        {
            foreach (Rarity rarity in Enum.GetValues(typeof(Rarity)))
            {
                character.CharacterDesign.Rarity = rarity;
                view.UpdateBarTextColorBasedOnRarity();
                Assert.Equal(Singleton<SharedManager>.Instance.colorPresets[rarity.ToString().ToLower()], view.barText.GetComponent<Text>().color);
            }
        }

        /// <summary>
        /// With the character dead (Hp 0), merge state leaves the parts visible instead of hiding
        /// them.
        /// </summary>
        [Fact]
        public void MergeStateHidesPartsUnlessDead()
        {
            view.SetMergeState(true);
            Assert.All(view.parts, part => Assert.False(part.gameObject.activeSelf));
            Assert.True(view.mergeImage.activeSelf);
            // Merge state is cleared first so the second call starts from visible parts.
            view.SetMergeState(false);
            character.Hp = 0;
            view.SetMergeState(true);
            Assert.All(view.parts, part => Assert.True(part.gameObject.activeSelf));
        }

        /// <summary>
        /// ShowHp drives the frame's CanvasGroup, switching alpha and raycast blocking together.
        /// </summary>
        [Fact]
        public void HpBarBorderAndBarStatesShowAndHide()
        {
            view.ShowHp = false;
            CanvasGroup frame = view.barFrame.GetComponent<CanvasGroup>();
            Assert.Equal((0f, false), (frame.alpha, frame.blocksRaycasts));
            view.ShowHp = true;
            Assert.Equal((1f, true), (frame.alpha, frame.blocksRaycasts));
            view.SetBorderState(false);
            Assert.Equal(Color.black, view.parts[1].border.GetComponent<Image>().color);
            view.SetBarFrameState(false);
            Assert.Equal(0f, view.barFrame.GetComponent<Image>().color.a);
            // After SetBarState(false), setting a new colour keeps alpha 0, so a colour change
            // does not make a hidden bar visible again.
            view.SetBarState(false);
            view.SetBarColor(Color.red);
            Assert.Equal(new Color(1f, 0f, 0f, 0f), view.bar.GetComponent<Image>().color);
        }

        /// <summary>
        /// Pressing disables the first part's button, and after six frames the hold opens the stats
        /// panel on this character. Releasing re-enables the button, and starting a drag clears the
        /// panel. The second half starts a drag before the hold completes, so six frames later no
        /// panel has opened.
        /// </summary>
        [Fact]
        public void HoldOpensTheStatsPanelAndADragClosesIt()
        {
            MainSceneUIManager uiManager = TempSingleton<MainSceneUIManager>.Instance;
            view.OnPointerDown();
            Assert.False(view.parts[0].GetComponent<Button>().interactable);
            Frames(6);
            Assert.Same(character, uiManager.statsPanelCharacter);
            view.OnPointerUp();
            Assert.True(view.parts[0].GetComponent<Button>().interactable);
            view.OnPointerBeginDrag();
            Assert.Null(uiManager.statsPanelCharacter);

            view.OnPointerDown();
            view.OnPointerBeginDrag();
            Frames(6);
            Assert.Null(uiManager.statsPanelCharacter);
        }

        /// <summary>
        /// The first frame switches the character to Move with leg sprite "sprite7", which becomes
        /// "sprite5" five frames later. By 40 more frames it stands again at a new x within ±100.
        /// </summary>
        [Fact]
        public void WandersInItsRoomAndFaces()
        {
            float start = view.transform.localPosition.x;
            view.StartCoroutine(view.BeginWanderCoroutine());
            Frames(1);
            Assert.Equal(CharacterStatus.Move, character.characterStatus);
            Assert.Equal(("sprite7", "sprite1"), (SpriteOf(view.parts[2].gameObject), SpriteOf(view.parts[0].gameObject)));
            Frames(5);
            Assert.Equal("sprite5", SpriteOf(view.parts[2].gameObject));
            Frames(40);
            Assert.Equal(CharacterStatus.Stand, character.characterStatus);
            Assert.NotEqual(start, view.transform.localPosition.x);
            Assert.InRange(view.transform.localPosition.x, -100f, 100f);

            // Facing -1 mirrors both the leg and its border, and the accessory sits at +10; facing
            // +1 moves it to -10.
            view.SwitchFacing(-1f);
            Assert.Equal((-1f, -1f), (view.parts[2].transform.localScale.x, view.parts[2].border.transform.localScale.x));
            Assert.Equal(10f, view.accessory.transform.localPosition.x);
            view.SwitchFacing(1f);
            Assert.Equal(-10f, view.accessory.transform.localPosition.x);
        }

        /// <summary>
        /// TintToWhite(false) must restore full alpha and black borders even when a part's colours
        /// were changed by hand in between, and the leftover fade must not undo that sixteen frames
        /// later.
        /// </summary>
        [Fact]
        public void TintsFadesAndGlows()
        {
            view.TintToWhite(true);
            Frames(5);
            Assert.True(view.parts[2].GetComponent<CanvasGroup>().alpha < 1f);
            view.parts[1].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.2f);
            view.parts[1].border.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.2f);
            view.TintToWhite(false);
            Assert.All(view.parts, part => Assert.Equal((1f, Color.black), (part.GetComponent<Image>().color.a, part.border.GetComponent<Image>().color)));
            Frames(16);
            Assert.All(view.parts, part => Assert.Equal(Color.black, part.border.GetComponent<Image>().color));
            Assert.Equal(1f, view.parts[2].GetComponent<CanvasGroup>().alpha);

            // FadeBlackToWhite starts a part at alpha 0 and returns it to alpha 1 with a black
            // border within ten frames.
            view.FadeBlackToWhite(0.3f, 0.3f);
            Assert.Equal(0f, view.parts[0].GetComponent<Image>().color.a);
            Frames(10);
            Assert.Equal((1f, Color.black), (view.parts[0].GetComponent<Image>().color.a, view.parts[0].border.GetComponent<Image>().color));

            view.BorderColorTo(Color.white, 0.2f);
            Frames(3);
            Assert.Equal(Color.white, view.parts[1].border.GetComponent<Image>().color);
            // DarkGreen is expected as RGB 134/193/111 on the sub-border once ApplyGroupColor
            // runs.
            view.SetCharacterPartBorderColor(CharacterPartBorderColor.DarkGreen);
            view.ApplyGroupColor();
            Assert.Equal(new Color(134f / 255f, 193f / 255f, 111f / 255f), view.parts[1].subBorder.GetComponent<Image>().color);

            // While the level-up icon is shown, the bar colour is expected to move away from
            // barColor.
            view.SetLevelUpIconState(true);
            Frames(5);
            Assert.NotEqual(view.barColor, view.bar.GetComponent<Image>().color);
            // ShowAction followed by CompleteInitializeAnimation keeps "sprite1" for five frames
            // and then shows "sprite11".
            view.parts[0].ShowAction();
            view.CompleteInitializeAnimation();
            Frames(5);
            Assert.Equal("sprite1", SpriteOf(view.parts[0].gameObject));
            Frames(5);
            Assert.Equal("sprite11", SpriteOf(view.parts[0].gameObject));
        }

        /// <summary>
        /// The view is tinted first so the test also covers death interrupting a running tint: the
        /// borders still end black and the leg's alpha ends at 1. Death removes the view from its
        /// room, adds it to the ship's dead list, stops raycasts, hides the head and spawns exactly
        /// two ExplodeAnimation children.
        /// </summary>
        [Fact]
        public void DyingTellsRoomAndShipAndExplodes()
        {
            view.TintToWhite(true);
            Frames(5);
            view.CharacterDie();
            Assert.DoesNotContain(view, room.characters);
            Assert.Contains(view, view.shipEntity.deadCharacters);
            Assert.False(view.GetComponent<CanvasGroup>().blocksRaycasts);
            Assert.False(view.parts[0].gameObject.activeSelf);
            Assert.False(view.IsAlive);
            Assert.Equal(2, Enumerable.Range(0, view.transform.childCount).Count(i => view.transform.GetChild(i).name.EndsWith("ExplodeAnimation")));
            Frames(16);
            Assert.All(view.parts, part => Assert.Equal(Color.black, part.border.GetComponent<Image>().color));
            Assert.Equal(1f, view.parts[2].GetComponent<CanvasGroup>().alpha);
        }

        /// <summary>
        /// With frame skipping on in BattleScene, death spawns no explosion children, keeps
        /// parts[0] shown and hides only parts[2].
        /// </summary>
        [Fact]
        public void DyingInABattleSceneWhileFrameSkippingMakesNoExplosion()
        {
            SceneManager.LoadScene("BattleScene");
            SingletonManager<BattleManager>.Instance.frameSkipping = true;
            CharacterUIEntity battleView = Crew<CharacterUIEntity>(ship.PSMainCharacters[1], out _);
            battleView.CharacterDie();
            Assert.True(battleView.parts[0].gameObject.activeSelf);
            Assert.False(battleView.parts[2].gameObject.activeSelf);
            Assert.Equal(0, Enumerable.Range(0, battleView.transform.childCount).Count(i => battleView.transform.GetChild(i).name.EndsWith("ExplodeAnimation")));
        }

        /// <summary>
        /// The weapon goes on parts[1]'s wield item and null removes it. A head item fills the
        /// head's sub-part and sub-border, and a leg item replaces the leg part, giving
        /// CharacterPartId 4. Wearing the same pet twice reuses the same GameObject. RemoveGears
        /// restores leg sprite "sprite5" and hides the accessory, the pet and the head sub-part.
        /// </summary>
        [Fact]
        public void WearsAndRemovesEquipment()
        {
            ItemManager items = SingletonManager<ItemManager>.Instance;
            view.WearView(items.GetItemDesignByID(1), ItemSubType.EquipmentWeapon);
            Assert.Equal("sprite20", SpriteOf(view.parts[1].wieldItem));
            view.WearView(null, ItemSubType.EquipmentWeapon);
            Assert.False(view.parts[1].wieldItem.activeSelf);
            view.WearView(items.GetItemDesignByID(3), ItemSubType.EquipmentHead);
            Assert.Equal(("sprite15", "sprite16"), (SpriteOf(view.parts[0].subPart), SpriteOf(view.parts[0].subBorder)));
            view.WearView(items.GetItemDesignByID(1), ItemSubType.EquipmentHead);
            Assert.Equal("sprite20", SpriteOf(view.parts[0].subPart));
            view.WearView(items.GetItemDesignByID(3), ItemSubType.EquipmentLeg);
            Assert.Equal(4, view.parts[2].PSCharacterPart.CharacterPartId);
            view.WearView(items.GetItemDesignByID(2), ItemSubType.EquipmentAccessory);
            view.WearView(items.GetItemDesignByID(2), ItemSubType.EquipmentPet);
            GameObject pet = view.pet;
            view.WearView(items.GetItemDesignByID(2), ItemSubType.EquipmentPet);
            Assert.Same(pet, view.pet);
            Assert.IsType<PetUIEntity>(view.petEntity);
            Frames(3);
            Assert.Equal("sprite22", SpriteOf(view.accessory));
            Assert.Equal("sprite22", SpriteOf(view.pet));

            view.RemoveGears();
            Assert.Equal(("sprite5", false, false), (SpriteOf(view.parts[2].gameObject), view.accessory.activeSelf, view.pet.activeSelf));
            Assert.False(view.parts[0].subPart.activeSelf);
        }

        /// <summary>
        /// The egg's merge countdown reads "1h 29m 59s" on the first frame. Moving the clock two
        /// hours ahead makes it read "0s", marks the character available and shows its head.
        /// </summary>
        [Fact]
        public void MergeTimerCountsDownThenMakesTheCrewAvailable()
        {
            CharacterUIEntity egg = Crew<CharacterUIEntity>(ship.PSMainCharacters[1], out _);
            Frames(1);
            Assert.Equal("1h 29m 59s", egg.notificationText.GetComponent<Text>().text);
            Singleton<SharedManager>.Instance.timeOffset = TimeSpan.FromHours(2);
            Frames(1);
            Assert.Equal("0s", egg.notificationText.GetComponent<Text>().text);
            Assert.True(ship.PSMainCharacters[1].IsAvailable);
            Assert.True(egg.parts[0].gameObject.activeSelf);
        }

        /// <summary>
        /// The view is deactivated and reactivated before leaving the alliance. Afterwards the view
        /// is destroyed, its room is empty, the crew panel reads "2" and leaveAllianceDelegate is
        /// null, so re-enabling must not leave a subscription behind.
        /// </summary>
        [Fact]
        public void LeavingTheAllianceRemovesDonatedCrew()
        {
            PSMainCharacter donated = ship.PSMainCharacters[1];
            donated.IsAvailable = true;
            donated.IsDonated = true;
            donated.DeploymentEndDate = Singleton<SharedManager>.Instance.CurrentTime().AddHours(1);
            CharacterUIEntity donatedView = Crew<CharacterUIEntity>(donated, out RoomEntity donatedRoom);
            TempSingleton<MainSceneUIManager>.Instance.crewPanelText = new GameObject("Crew", typeof(Text)).GetComponent<Text>();
            Frames(1);
            Assert.True(donatedView.notification.activeSelf);
            donatedView.gameObject.SetActive(false);
            donatedView.gameObject.SetActive(true);
            SingletonManager<AllianceManager>.Instance.LeaveAlliance();
            Frames(1);
            // == is used rather than Assert.Null because Unity's overloaded equality reports a
            // destroyed object as null.
            Assert.True(donatedView == null);
            Assert.Empty(donatedRoom.characters);
            Assert.Equal("2", TempSingleton<MainSceneUIManager>.Instance.crewPanelText.text);
            Assert.Null(SingletonManager<AllianceManager>.Instance.leaveAllianceDelegate);
        }

        /// <summary>
        /// Bubble priority as checked here: an unavailable egg shows "CharacterEmojiEGG" over
        /// training, training (TrainingDesignId 1) shows "sprite37" over fatigue, and fatigue 50
        /// after training ended 12.5 hours ago shows the added fatigue sprite. With fatigue 12, no
        /// training and availability restored, the bubble is hidden.
        /// </summary>
        [Fact]
        public void BubbleShowsEggTrainingOrFatigue()
        {
            SingletonManager<SpriteManager>.Instance.sprites.Add(new SpriteDesign { SpriteId = 60, SpriteKey = "Character_fatigue_emoji_04" });
            character.Fatigue = 50;
            character.TrainingEndDate = Singleton<SharedManager>.Instance.CurrentTime().AddHours(-12.5);
            view.ShowBubbleAnimation();
            Assert.Equal((true, "Character_fatigue_emoji_04"), (view.bubbleFrame.activeSelf, SpriteOf(view.bubbleIcon)));
            character.TrainingDesignId = 1;
            view.ShowBubbleAnimation();
            Frames(1);
            Assert.Equal("sprite37", SpriteOf(view.bubbleIcon));
            character.IsAvailable = false;
            view.ShowBubbleAnimation();
            Frames(3);
            Assert.Equal("CharacterEmojiEGG", SpriteOf(view.bubbleIcon));
            character.TrainingDesignId = 0;
            character.IsAvailable = true;
            character.Fatigue = 12;
            view.ShowBubbleAnimation();
            Assert.False(view.bubbleFrame.activeSelf);
        }
    }
}
