/*
 * Runs a crew scene without a server. It loads game data into the singleton managers, builds one
 * ship and room with CrewViewBuilder, and drives two crew views through start, wandering, gear and
 * merge. It then drives two adventure views through a short fight. Frames are advanced through
 * EngineHost between steps, and Print and PrintFighters write each view's visible state to the
 * console. LoadGameData must run before any view gets a Character, because views read sprites,
 * parts and designs from those managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PixelStarships.Example
{
    /// <summary>
    /// Plays the engine's part: fills the managers as the server's replies would, builds a ship
    /// with crew views, runs frames and prints what the views show.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Each animation lists its frames by sprite id and gives the seconds per frame, which
        /// AnimationObject waits between frames.
        /// </summary>
        public const string Animations = @"<Animations>
  <Animation AnimationId=""1"" AnimationKey=""CrewDeath"" SpriteIds=""30,31"" FrameTime=""0.1"" />
  <Animation AnimationId=""2"" AnimationKey=""CharacterShootsLaser"" SpriteIds=""32,33"" FrameTime=""0.1"" />
  <Animation AnimationId=""3"" AnimationKey=""BlasterAnimation_middile"" SpriteIds=""32,33"" FrameTime=""0.1"" />
  <Animation AnimationId=""4"" AnimationKey=""Fire1"" SpriteIds=""34,35"" FrameTime=""0.1"" />
  <Animation AnimationId=""5"" AnimationKey=""Fire2"" SpriteIds=""34,35"" FrameTime=""0.1"" />
  <Animation AnimationId=""6"" AnimationKey=""iceEffectAnimation"" SpriteIds=""36"" FrameTime=""0.2"" />
  <Animation AnimationId=""7"" AnimationKey=""GymStrengthAnimation"" SpriteIds=""37,38"" FrameTime=""0.2"" />
  <Animation AnimationId=""8"" AnimationKey=""PetWag"" SpriteIds=""21,22"" FrameTime=""0.2"" />
</Animations>";

        /// <summary>
        /// Character 2 stays unavailable until the date that string.Format puts into the {0:s}
        /// sortable-date slot, so it shows as merging.
        /// </summary>
        public const string Characters = @"<Characters>
  <Character CharacterId=""1"" CharacterDesignId=""1"" ShipId=""1"" Hp=""1000"" MaxHp=""1000"" Xp=""150"" Level=""2"">
    <currentStats HP=""10"" ATK=""3"" ABL=""5"" STA=""50"" RST=""30"" />
  </Character>
  <Character CharacterId=""2"" CharacterDesignId=""1"" ShipId=""1"" Hp=""800"" MaxHp=""1000"" Xp=""10"" Level=""1"" IsAvailable=""false"" AvailableDate=""{0:s}"">
    <currentStats HP=""8"" ATK=""2"" ABL=""4"" STA=""50"" RST=""10"" />
  </Character>
</Characters>";

        /// <summary>
        /// What the server would send once at login: sprites, crew designs and parts, the xp table,
        /// items and animations, and the player's ship.
        /// </summary>
        public static PSMainShip LoadGameData()
        {
            var spriteKeys = new Dictionary<int, string> { { 40, "characterLevelUpSign" }, { 41, "CharacterEmojiEGG" }, { 42, "DonatedCrewIcon" }, { 2702, "SuperPowerNone" } };
            // Sprites 1 to 50 plus 2702 are created. Each takes its key from spriteKeys or else
            // "sprite" and its id, and its width is 10 plus the id's last digit. For example,
            // sprite 23 becomes "sprite23", 13 by 8.
            SingletonManager<SpriteManager>.Instance.sprites = Enumerable.Range(1, 50).Append(2702)
                .Select(id => new SpriteDesign { SpriteId = id, SpriteKey = spriteKeys.TryGetValue(id, out string key) ? key : "sprite" + id, Width = 10 + id % 10, Height = 8 })
                .ToList();
            CharacterManager characterManager = SingletonManager<CharacterManager>.Instance;
            // Parts 1 to 3 are the design's head, body and leg, and only the leg has walk sprites.
            // Part 4 is the replacement part that item 3 brings.
            characterManager.characterParts = new List<PSCharacterPart>
            {
                new PSCharacterPart { CharacterPartId = 1, StandardSpriteId = 1, StandardBorderSpriteId = 2, ActionSpriteId = 11, ActionBorderSpriteId = 12 },
                new PSCharacterPart { CharacterPartId = 2, StandardSpriteId = 3, StandardBorderSpriteId = 4, ActionSpriteId = 13, ActionBorderSpriteId = 14 },
                new PSCharacterPart { CharacterPartId = 3, StandardSpriteId = 5, StandardBorderSpriteId = 6, WalkSpriteId = 7, WalkBorderSpriteId = 8 },
                new PSCharacterPart { CharacterPartId = 4, StandardSpriteId = 15, StandardBorderSpriteId = 16 }
            };
            characterManager.characterDesigns = new List<CharacterDesign>
            {
                new CharacterDesign { CharacterDesignId = 1, Rarity = Rarity.Elite, MaxCharacterLevel = 40, WalkingSpeed = 2, RunSpeed = 6, HeadPartId = 1, BodyPartId = 2, LegPartId = 3 }
            };
            // Every rarity gets the same xp table.
            characterManager.xpTable = Enum.GetValues(typeof(Rarity)).Cast<Rarity>()
                .ToDictionary(rarity => rarity, rarity => new[] { 0, 0, 100, 300, 600, 1000 });
            // Item 1 is a plain image and item 2 adds animation 8. Item 3 carries character part
            // 4, so when worn it replaces a part instead of layering over it.
            SingletonManager<ItemManager>.Instance.itemDesigns = new List<ItemDesign>
            {
                new ItemDesign { ItemDesignId = 1, ImageSpriteId = 20 },
                new ItemDesign { ItemDesignId = 2, ImageSpriteId = 21, AnimationId = 8 },
                new ItemDesign { ItemDesignId = 3, ImageSpriteId = 23, CharacterPartId = 4 }
            };
            SingletonManager<AnimationManager>.Instance.animations = AnimationContainer.LoadFromText(Animations).animations;

            var ship = new PSMainShip { ShipId = 1, ShipDesign = new ShipDesign { ShipLevel = 3 } };
            // Character 2 becomes available 90 minutes after the current game time, so its merge
            // timer keeps running for the whole run.
            string characters = string.Format(Characters, Singleton<SharedManager>.Instance.CurrentTime().AddMinutes(90));
            ship.PSMainCharacters = CharacterCollection<PSMainCharacter>.LoadFromText(characters).characters;
            SingletonManager<ShipManager>.Instance.TestPlayerShip = ship;
            return ship;
        }

        public static void Main()
        {
            PSMainShip ship = LoadGameData();
            ShipEntity shipEntity = CrewViewBuilder.BuildShip(ship);
            RoomEntity room = CrewViewBuilder.BuildRoom(shipEntity, 0f, 200f);

            // The UI view gets its Character only after the builder has linked its parts, because
            // setting Character copies parts into them and refreshes the view. UpdateUI is then
            // called once more.
            var uiCrew = CrewViewBuilder.BuildCrew<CharacterUIEntity>(room);
            uiCrew.Character = ship.PSMainCharacters[0];
            uiCrew.UpdateUI();
            var mainCrew = CrewViewBuilder.BuildCrew<CharacterMainEntity>(room);
            // The main view stays inactive while its Character is set and is activated before the
            // first frame, so its Start already finds a Character.
            mainCrew.gameObject.SetActive(false);
            mainCrew.Character = ship.PSMainCharacters[1];
            mainCrew.gameObject.SetActive(true);
            // One frame of a sixtieth of a second lets Start run on both views before the first
            // print.
            EngineHost.Frame(1f / 60f);
            Print("after start", uiCrew, mainCrew);

            // Both views begin wandering, and two seconds of frames move them towards random
            // points in the 200-wide room.
            uiCrew.BeginWander();
            mainCrew.BeginWander();
            EngineHost.Run(2f);
            Print("walking", uiCrew, mainCrew);

            ItemManager items = SingletonManager<ItemManager>.Instance;
            // Item 1 goes to the body's wield item as a weapon. Item 2 is worn as a pet, which the
            // base WearView returns on, so pet handling is left to the view type.
            uiCrew.WearView(items.GetItemDesignByID(1), ItemSubType.EquipmentWeapon);
            uiCrew.WearView(items.GetItemDesignByID(2), ItemSubType.EquipmentPet);
            // The main view stops walking before RushMerge runs.
            mainCrew.StopWander();
            mainCrew.RushMerge();
            mainCrew.WearView(items.GetItemDesignByID(2), ItemSubType.EquipmentPet);
            EngineHost.Run(1f);
            Print("geared", uiCrew, mainCrew);
            // The pet field is read directly here, so the main view must have a pet by this point.
            Console.WriteLine($"main crew's pet at {mainCrew.pet.transform.position}, crew at {mainCrew.transform.position}");

            Fight(room);
        }

        /// <summary>
        /// Two adventure crew of two teams take turns: an attack, a critical attack on a defender,
        /// and a wait.
        /// </summary>
        private static void Fight(RoomEntity room)
        {
            // The same XML formatted with the current time makes character 2 available now, so
            // neither fighter waits on a merge.
            string characters = string.Format(Characters, Singleton<SharedManager>.Instance.CurrentTime());
            List<PSBattleCharacter> fighters = CharacterCollection<PSBattleCharacter>.LoadFromText(characters).characters;
            var red = CrewViewBuilder.BuildCrew<CharacterAdventureEntity>(room);
            var green = CrewViewBuilder.BuildCrew<CharacterAdventureEntity>(room);
            red.name = "Red";
            green.name = "Green";
            red.adventureTeam = 2;
            green.adventureTeam = 1;
            // Red stands 80 units right of the room, and green stays at the room's position.
            red.transform.localPosition = new Vector3(80f, 0f, 0f);
            foreach (CharacterAdventureEntity fighter in new[] { red, green })
            {
                fighter.InBattle = true;
                // The team number also picks the data. Red, team 2, takes fighters[1], the
                // character with 800 of 1000 hp. Green, team 1, takes fighters[0].
                fighter.Character = fighters[fighter.adventureTeam - 1];
                fighter.ResetColors();
            }

            // Frames run until green's action check passes. The loop has no frame limit, so it
            // depends on AdventureCheck turning true.
            while (!green.AdventureCheck())
            {
                EngineHost.Frame(1f / 60f);
            }
            Console.WriteLine($"Green is ready after {green.RequiredFramesForAction} frames");
            // Green attacks red and passes its own timer restart as the follow-up action.
            green.AdventureAttackAction(red, green.AdventureRestartActionTimer);
            EngineHost.Run(1f);
            PrintFighters("attack", red, green);

            // Red has its shield up before green charges and lands a critical attack, with green's
            // ability action as the follow-up.
            red.defending = true;
            red.ShowDefendShield();
            green.AdventureChargeAction();
            green.AdventureCriticalAttackAction(red, green.AdventureAbilityAction);
            EngineHost.Run(1f);
            PrintFighters("critical attack on a defender", red, green);

            red.AdventureWaitAction();
            // A pause count of one is set on red before the next half second of frames.
            red.PauseCount = 1;
            EngineHost.Run(0.5f);
            PrintFighters("red waits and is stunned", red, green);
        }

        /// <summary>
        /// For each view it prints the bar text and each part's sprite, with hidden parts marked.
        /// It also prints the body's weapon sprite, the notification text only while shown, the
        /// position, the facing and the pet sprite.
        /// </summary>
        private static void Print(string title, params CharacterEntity[] crews)
        {
            Console.WriteLine("== " + title);
            foreach (CharacterEntity crew in crews)
            {
                Console.WriteLine($"{crew.name}: bar '{crew.barText.GetComponent<Text>().text}', parts {string.Join(" ", crew.parts.Select(part => SpriteName(part.gameObject) + (part.gameObject.activeSelf ? "" : "(hidden)")))}" +
                    $", weapon {SpriteName(crew.parts[1].wieldItem)}, notification '{(crew.notification.activeSelf ? crew.notificationText.GetComponent<Text>().text : "")}'" +
                    $", at {crew.transform.localPosition}, facing {(crew.flipped ? "left" : "right")}, pet {(crew.pet != null ? SpriteName(crew.pet) : "none")}");
            }
        }

        private static void PrintFighters(string title, params CharacterAdventureEntity[] fighters)
        {
            Console.WriteLine("== " + title);
            foreach (CharacterAdventureEntity fighter in fighters)
            {
                Console.WriteLine($"{fighter.name}: hp {fighter.Hp}, bar '{fighter.barText.GetComponent<Text>().text}', progress {fighter.CurrentActionProgress:0.00}, " +
                    $"circle {fighter.groundCircleProgress.GetComponent<Image>().color}, shield {(fighter.defendShield.activeSelf ? "up" : "down")}, charged {fighter.charged}");
            }
        }

        /// <summary>
        /// Returns "-" when the Image has no sprite. The object must carry an Image.
        /// </summary>
        private static string SpriteName(GameObject gameObject)
        {
            Sprite sprite = gameObject.GetComponent<Image>().sprite;
            return sprite != null ? sprite.name : "-";
        }
    }
}
