/*
 * Resets shared game state before each test and gives tests helpers to step the engine and build a
 * crew view; the state lives in singletons, so tests run one at a time.
 */
using System;
using PixelStarships.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PixelStarships.Tests
{
    /// <summary>
    /// Every test starts from an empty scene, the example's game data, no battle and the real clock.
    /// </summary>
    public abstract class World
    {
        /// <summary>
        /// Game data loaded fresh by each test's constructor.
        /// </summary>
        protected readonly PSMainShip ship;

        protected World()
        {
            // The scene loads first, so the game data and singleton resets that follow apply to
            // the new scene.
            SceneManager.LoadScene("MainScene");
            ship = Program.LoadGameData();
            SingletonManager<BattleManager>.Instance.currentBattle = null;
            SingletonManager<BattleManager>.Instance.frameSkipping = false;
            Singleton<SharedManager>.Instance.timeOffset = TimeSpan.Zero;
        }

        protected static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Each frame advances 0.1 seconds, so Frames(10) steps one second.
                EngineHost.Frame(0.1f);
            }
        }

        protected static T Crew<T>(PSCharacter character, out RoomEntity room) where T : CharacterEntity
        {
            room = CrewViewBuilder.BuildRoom(CrewViewBuilder.BuildShip(SingletonManager<ShipManager>.Instance.TestPlayerShip), 0f, 200f);
            T crew = CrewViewBuilder.BuildCrew<T>(room);
            // The character is set while the object is inactive, so Unity's enable callbacks run
            // on reactivation with it already assigned.
            crew.gameObject.SetActive(false);
            crew.Character = character;
            crew.gameObject.SetActive(true);
            return crew;
        }
    }
}
