/*
 * Checks CharacterMainEntity, the crew view placed on the ship, through its merge countdown and
 * rush, donated-crew removal, the level-up sign and wandering with equipment and a following pet.
 * Each test builds a crew view on the shared test ship through Crew<T> and inspects Unity
 * components after the stated number of frames.
 */
using PixelStarships.PetEntities;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PixelStarships.Tests
{
    public class MainCrewTests : World
    {
        /// <summary>
        /// RushMerge must make the egg available, hide the notification and show the head at once,
        /// without waiting a frame. The object is toggled off and on twice before removal, and
        /// afterwards the character has left the ship list, the room is empty, the crew panel reads
        /// "1" and the alliance delegate is null.
        /// </summary>
        [Fact]
        public void MainCrewCountsDownItsMergeRushesItAndLeavesTheShip()
        {
            PSMainCharacter egg = ship.PSMainCharacters[1];
            CharacterMainEntity crew = Crew<CharacterMainEntity>(egg, out RoomEntity room);
            TempSingleton<MainSceneUIManager>.Instance.crewPanelText = new GameObject("Crew", typeof(Text)).GetComponent<Text>();
            Frames(1);
            Assert.Equal("1h 29m 59s", crew.notificationText.GetComponent<Text>().text);
            Assert.Equal((false, true), (crew.parts[0].gameObject.activeSelf, crew.mergeImage.activeSelf));

            crew.RushMerge();
            Assert.True(egg.IsAvailable);
            Assert.Equal((false, true), (crew.notification.activeSelf, crew.parts[0].gameObject.activeSelf));

            egg.IsDonated = true;
            crew.gameObject.SetActive(false);
            crew.gameObject.SetActive(true);
            crew.gameObject.SetActive(false);
            crew.gameObject.SetActive(true);
            crew.RemoveDonatedCrew(true);
            Frames(1);
            Assert.DoesNotContain(egg, ship.PSMainCharacters);
            Assert.Empty(room.characters);
            Assert.True(crew == null);
            Assert.Equal("1", TempSingleton<MainSceneUIManager>.Instance.crewPanelText.text);
            Assert.Null(SingletonManager<AllianceManager>.Instance.leaveAllianceDelegate);
        }

        /// <summary>
        /// Outside battle the level-up icon is shown and its colour changes within six frames. Once
        /// a current battle contains this ship, re-assigning Character hides the icon.
        /// </summary>
        [Fact]
        public void MainCrewShowsItsLevelUpSignOnlyOutsideBattle()
        {
            PSMainCharacter character = ship.PSMainCharacters[0];
            character.Xp = 300;
            CharacterMainEntity crew = Crew<CharacterMainEntity>(character, out _);
            crew.Character = character;
            Assert.True(crew.levelUpIcon.activeSelf);
            Color before = crew.levelUpIcon.GetComponent<Image>().color;
            Frames(6);
            Assert.NotEqual(before, crew.levelUpIcon.GetComponent<Image>().color);

            // The battle is set before Character is assigned again, since the icon state is only
            // re-evaluated on that assignment.
            SingletonManager<BattleManager>.Instance.currentBattle = new PSBattle { Ships = { ship } };
            crew.Character = character;
            Assert.False(crew.levelUpIcon.activeSelf);
        }

        /// <summary>
        /// Wearing the same pet item twice keeps one pet object, which starts in Follow state.
        /// After StopWander the pet switches to Instant and on the next frame sits exactly at the
        /// crew's x (-40), half a grid width below it.
        /// </summary>
        [Fact]
        public void MainCrewWalksWearsItemsAndItsPetFollows()
        {
            CharacterMainEntity crew = Crew<CharacterMainEntity>(ship.PSMainCharacters[0], out _);
            ItemManager items = SingletonManager<ItemManager>.Instance;
            crew.WearView(items.GetItemDesignByID(1), ItemSubType.EquipmentWeapon);
            Assert.Equal("sprite20", crew.parts[1].wieldItem.GetComponent<Image>().sprite.name);
            crew.WearView(items.GetItemDesignByID(2), ItemSubType.EquipmentPet);
            GameObject pet = crew.pet;
            crew.WearView(items.GetItemDesignByID(2), ItemSubType.EquipmentPet);
            Assert.Same(pet, crew.pet);
            Assert.Equal("sprite21", pet.GetComponent<Image>().sprite.name);
            Assert.Equal(PetEntity.AnimationState.Follow, crew.petEntity.animationState);

            crew.BeginWander();
            Assert.Equal(CharacterStatus.Move, crew.Character.characterStatus);
            Assert.Equal("sprite7", crew.parts[2].GetComponent<Image>().sprite.name);

            crew.StopWander();
            Assert.Equal((CharacterStatus.Stand, PetEntity.AnimationState.Instant), (crew.Character.characterStatus, crew.petEntity.animationState));
            crew.transform.position = new Vector3(-40f, 0f, 0f);
            Frames(1);
            Assert.Equal(new Vector3(-40f, -Grid.GRID_WIDTH / 2f, 0f), pet.transform.position);

            // With wander cleared the pet follows in Follow state, and one frame after the crew
            // jumps to x 60 the pet has moved from -40 to -36.
            crew.BeginWander();
            crew.wander = false;
            crew.transform.position = new Vector3(60f, 0f, 0f);
            Assert.Equal(PetEntity.AnimationState.Follow, crew.petEntity.animationState);
            Frames(1);
            Assert.Equal(new Vector3(-36f, -Grid.GRID_WIDTH / 2f, 0f), pet.transform.position);
        }
    }
}
