/*
 * Tests the adventure-battle crew entity against the stub engine. Each test builds two fighters
 * from the first two characters of the example character text: green on team 1 and red on team 2,
 * in a battle seeded with 5. Each test then drives attacks, defence, charge, health, action
 * timers, ability modifiers, fire and death. It advances the engine with Frames and checks
 * ground-circle colours, counts of child objects and numbers. xUnit makes a new instance of the
 * class for each test, so every test starts from fresh fighters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

namespace PixelStarships.Tests
{
    public class AdventureCrewTests : World
    {
        private readonly CharacterAdventureEntity green;
        private readonly CharacterAdventureEntity red;

        public AdventureCrewTests()
        {
            var fighters = CharacterCollection<PSBattleCharacter>.LoadFromText(string.Format(Example.Program.Characters, DateTime.Now)).characters;
            green = Fighter(fighters[0], 1);
            red = Fighter(fighters[1], 2);
            SingletonManager<BattleManager>.Instance.currentBattle = new PSBattle { RandomSeed = 5, Ships = { ship } };
        }

        private static CharacterAdventureEntity Fighter(PSBattleCharacter character, int team)
        {
            CharacterAdventureEntity fighter = Crew<CharacterAdventureEntity>(character, out _);
            fighter.adventureTeam = team;
            fighter.InBattle = true;
            // ResetColors runs after the team is set, which is why the first test can expect team
            // 1's circle to be green and team 2's to be red straight away.
            fighter.ResetColors();
            return fighter;
        }

        private static Color Circle(CharacterAdventureEntity fighter) => fighter.groundCircleProgress.GetComponent<Image>().color;

        /// <summary>
        /// Only direct children are counted. The stub's Instantiate appends "(Clone)" to copies, so
        /// a suffix such as "ParticleObject(Clone)" matches only instantiated copies, and EndsWith
        /// also lets "LegExplodeAnimation" count toward "ExplodeAnimation".
        /// </summary>
        private static int Children(CharacterAdventureEntity fighter, string suffix) =>
            Enumerable.Range(0, fighter.transform.childCount).Count(i => fighter.transform.GetChild(i).name.EndsWith(suffix));

        [Fact]
        public void FightersTakeTurnsAttackDefendAndCharge()
        {
            Assert.Equal((Color.green, Color.red), (Circle(green), Circle(red)));
            // frames counts the calls: 20 that return false and a 21st that returns true, one more
            // than the 20 RequiredFramesForAction that the timer test expects.
            int frames = 1;
            while (!green.AdventureCheck())
            {
                frames++;
            }
            Assert.Equal(21, frames);
            bool ended = false;
            green.AdventureAttackAction(red, () => ended = true);
            // The attack call alone deals no damage yet: red still has 500, and the end callback
            // has fired only after six frames have run.
            Assert.Equal(500, red.Hp);
            Assert.Equal(CharacterStatus.Attack, green.Character.characterStatus);
            Frames(6);
            Assert.True(ended);

            // Red is set to defend and its shield is shown before green charges and lands a
            // critical attack. After six frames red is at 250, the charge is spent and the shield
            // scale is back to one.
            red.defending = true;
            red.ShowDefendShield();
            green.AdventureChargeAction();
            Assert.True(green.powerCharge.activeSelf);
            green.AdventureCriticalAttackAction(red, green.AdventureAbilityAction);
            Frames(6);
            Assert.Equal(250, red.Hp);
            Assert.Equal((false, Vector3.one), (green.charged, red.defendShield.transform.localScale));
            green.DealDamage(red, 1, ignoreDefense: true);
            // With ignoreDefense, DealDamage with an amount of 1 is expected to take red from 250
            // to 150.
            Assert.Equal(150, red.Hp);
            red.HideDefendShield();
            // The shield is hidden, shown again two frames later, and then expected to end active
            // at full scale; hiding it and running six frames leaves it inactive.
            Frames(2);
            red.ShowDefendShield();
            Frames(6);
            Assert.Equal((true, Vector3.one), (red.defendShield.activeSelf, red.defendShield.transform.localScale));
            red.HideDefendShield();
            Frames(6);
            Assert.False(red.defendShield.activeSelf);

            green.AdventureRestartActionTimer();
            Assert.Equal(0, green.actionProgress);
            green.HealAnimation();
            green.RunLevelUpEffect();
            // The heal and level-up effects together leave 8 particle copies. The newest has 25
            // max particles and the upgrade sprite, and after 11 frames only 5 remain.
            Assert.Equal(8, Children(green, "ParticleObject(Clone)"));
            Assert.Equal(25, green.transform.GetChild(green.transform.childCount - 1).GetComponent<ParticleSystem>().main.maxParticles);
            Assert.Equal("charactersUpgradeEffect5", green.transform.GetChild(green.transform.childCount - 1).GetComponent<UIParticleSystem>().particleSprite.name);
            Frames(11);
            Assert.Equal(5, Children(green, "ParticleObject(Clone)"));
        }

        [Fact]
        public void HpReadsOneBelowOneAndZeroResurrectsOnceThenDies()
        {
            red.Character.Hp = 0.4;
            // A fractional Hp of 0.4 is expected to read back as 1.
            Assert.Equal(1, red.Hp);
            var deaths = new List<bool>();
            red.characterDeathDelegate = fighter => deaths.Add(fighter.IsAlive);
            red.Character.collectionBonus.resurrectHpPercentage = 100;
            red.SetHP(-5);
            // With a 100 percent resurrection bonus, dropping to -5 brings red back at 100 Hp and
            // alive; the next drop to 0 kills it.
            Assert.Equal((100d, true), (red.Hp, red.IsAlive));
            red.SetHP(0);
            Assert.Equal((0d, false), (red.Hp, red.IsAlive));
            // Across both SetHP calls the death delegate must have run exactly once, and it saw
            // IsAlive as true.
            Assert.Equal(new[] { true }, deaths);
        }

        [Fact]
        public void ActionTimerFollowsSpeedModifiersAndPause()
        {
            Assert.Equal(20, green.RequiredFramesForAction);
            green.actionProgress = 7;
            // 7 of 20 required frames gives a progress of 0.35.
            Assert.Equal(0.35f, green.CurrentActionProgress);
            green.AddAbilityModifier(new AdventureAbilityModifiers { abilityType = SpecialAbilityType.Freeze, frameModifier = -25, turnsLeft = 1 });
            // A Freeze frame modifier of -25 would take the 20 required frames below zero; the
            // test expects 1.
            Assert.Equal(1, green.RequiredFramesForAction);
            green.ClearAbilityModifiers();
            green.actionProgress = 20;
            green.AdventureWaitAction();
            // Waiting at a full 20 frames leaves the timer at 10.
            Assert.Equal(10, green.actionProgress);

            green.maxPauseCount = 2;
            green.PauseCount = 1;
            Assert.Equal(0.5f, green.CurrentActionProgress);
            Assert.Equal(Color.blue, Circle(green));
            Assert.Equal(new Color(0f, 0f, 1f, 0.5f), green.groundCircle.GetComponent<Image>().color);
            Assert.Equal(1, Children(green, "AnimationObject"));
            green.PauseCount = 1;
            // Setting the same pause count again must not add a second animation object.
            Assert.Equal(1, Children(green, "AnimationObject"));
            green.PauseCount = 0;
            Assert.Equal(Color.green, Circle(green));
            // Unpausing restores green on both the ground circle and the first part's border.
            Assert.Equal(Color.green, green.parts[0].border.GetComponent<Image>().color);
        }

        [Fact]
        public void AbilityModifiersReplaceClearRecalculateAndRunOut()
        {
            var effect = new GameObject("Effect");
            green.AddAbilityModifier(new AdventureAbilityModifiers { abilityType = SpecialAbilityType.Heal, effectObject = effect, positive = true, speedModifier = 0.5, turnsLeft = 1 });
            green.AddAbilityModifier(new AdventureAbilityModifiers { abilityType = SpecialAbilityType.Heal, positive = true, speedModifier = 1.5, turnsLeft = 2 });
            // The second Heal replaces the first, and the Fire modifier has zero speed and damage
            // multipliers.
            green.AddAbilityModifier(new AdventureAbilityModifiers { abilityType = SpecialAbilityType.Fire, speedModifier = 0, damageModifier = 0, damageReceived = 10, turnsLeft = 1 });
            Frames(1);
            // The comparison uses the stub's Object ==, which is true once the destroy queued for
            // the replaced Heal's effect has run at the end of Frames(1).
            Assert.True(effect == null);
            Assert.Equal(2, green.abilityModifiers.Count);
            // With the fire's zero multipliers, both totals are expected to be 0.01 rather than 0.
            Assert.Equal((0.01, 0.01), (green.speedModifier, green.damageDealtModifier));

            green.TurnEnd();
            // The fire's damageReceived of 10 takes green from 1000 to 990 at the end of the turn,
            // and the one-turn Fire then runs out while the two-turn Heal stays.
            Assert.Equal(990, green.Hp);
            Assert.Equal(SpecialAbilityType.Heal, green.abilityModifiers.Single().abilityType);
            Assert.Equal(1.5, green.speedModifier);
            green.ClearAbilityModifiers();
            // Without arguments only the non-positive modifiers are cleared, so the positive Heal
            // survives until positive: true is passed.
            Assert.Single(green.abilityModifiers);
            green.ClearAbilityModifiers(positive: true);
            Assert.Empty(green.abilityModifiers);
            Assert.Equal(1, green.speedModifier);
        }

        [Fact]
        public void FireBurnsOnceEveryTwentyCallsLessResistance()
        {
            green.ApplyFireAnimation();
            int flames = green.fireAnimations.Count;
            float width = green.Width;
            // The flame count is the smallest whose 14-unit steps cover 80 percent of the width;
            // for a width of 100 that is 6 flames, since 84 covers 80 and 70 does not.
            Assert.True(flames * 14 >= width * 0.8f && (flames - 1) * 14 < width * 0.8f);
            green.ApplyFireAnimation();
            Assert.Equal(flames, green.fireAnimations.Count);

            green.fireLength = 30;
            for (int i = 0; i < 19; i++)
            {
                green.PassiveStatusCheck();
            }
            Assert.Equal(1000, green.Hp);
            green.PassiveStatusCheck();
            // With fireLength 30, nineteen checks deal nothing, and the twentieth takes 35 Hp,
            // from 1000 to 965.
            Assert.Equal(965, green.Hp);
            for (int i = 0; i < 11; i++)
            {
                green.PassiveStatusCheck();
            }
            // Eleven further checks deal no more damage, leave fireCounter at 10 and remove every
            // flame.
            Assert.Equal((965d, 10), (green.Hp, green.fireCounter));
            Assert.Empty(green.fireAnimations);
        }

        [Fact]
        public void DeathHidesThePartsOfAvailableAndUnavailableCrew()
        {
            green.CharacterDie();
            // An available crew member hides the first two parts and keeps the third, and two
            // explosion children appear.
            Assert.Equal(new[] { false, false, true }, green.parts.Select(part => part.gameObject.activeSelf));
            Assert.Equal(2, Children(green, "ExplodeAnimation"));
            Assert.False(green.groundCircle.activeSelf);

            red.Character.IsAvailable = false;
            red.CharacterDie();
            // An unavailable crew member does the opposite: it keeps the first two parts, hides
            // the third and gets a single leg explosion.
            Assert.Equal(new[] { true, true, false }, red.parts.Select(part => part.gameObject.activeSelf));
            Assert.Equal(1, Children(red, "LegExplodeAnimation"));
        }
    }
}
