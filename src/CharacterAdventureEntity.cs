/*
 * Runs one character in adventure combat and draws its state on a UI rig of head, body and leg
 * parts. Each tick, AdventureCheck advances actionProgress toward RequiredFramesForAction and
 * reports when the character may act. The attack, wait, charge and restart actions then spend that
 * turn, and TurnEnd ages the ability modifiers. RecalculateModifiers folds the abilityModifiers
 * list into the speed, frame and damage multipliers that the progress ring and DealDamage read.
 * Every Hp write goes through SetHP, so damage from attacks, fire and burn modifiers all ends in
 * the same resurrect-or-die check. PauseCount, fireLength and the defend shield drive their own
 * visual effects alongside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pixelplacement;
using Pixelplacement.TweenSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace PixelStarships
{
    /// <summary>
    /// Serves both the adventure and the battle interfaces. Hp, MaxHp and Shield satisfy the battle
    /// interface, while the adventure methods drive turn flow.
    /// </summary>
    public class CharacterAdventureEntity : CharacterUIEntity, AdventureEntityInterface, BattleEntityInterface
    {
        /// <summary>
        /// The base ring behind the progress fill. SetGroundCircleColor draws it at half the alpha
        /// of the fill colour.
        /// </summary>
        public GameObject          groundCircle;
        /// <summary>
        /// Its Image fillAmount is set from CurrentActionProgress in every UpdateUI.
        /// </summary>
        public GameObject          groundCircleProgress;
        public GameObject          powerCharge;
        public GameObject          defendShield;
        public Text                groundCircleText;
        /// <summary>
        /// Invoked from CharacterDie while IsAlive is still true.
        /// </summary>
        public CharacterDeathDelegate characterDeathDelegate;
        /// <summary>
        /// When true, DealDamage halves incoming damage unless the attacker passes ignoreDefense.
        /// </summary>
        public bool                    defending;
        public bool                             charged;
        public PSAdventureCommand               PsAdventureCommand;
        /// <summary>
        /// Counts ticks toward RequiredFramesForAction. AdventureRestartActionTimer sets it to 0
        /// and AdventureWaitAction sets it to half the requirement.
        /// </summary>
        public int actionProgress;
        public bool                             targetAble;
        public int  adventureTeam;
        public GameObject freezeAnimation;
        /// <summary>
        /// Ticks of burning left. PassiveStatusCheck decrements it once per call while it is
        /// positive.
        /// </summary>
        public int fireLength;
        /// <summary>
        /// Counts burning ticks. When it reaches 20 it triggers fire damage and is reset to 0; it
        /// is not reset when the fire ends.
        /// </summary>
        public int fireCounter;
        /// <summary>
        /// Sum of the modifiers' frame offsets, added after the speed division in
        /// RequiredFramesForAction.
        /// </summary>
        public int                              frameModifier;
        /// <summary>
        /// AddAbilityModifier keeps at most one entry per abilityType, replacing an existing one
        /// rather than stacking.
        /// </summary>
        public List<AdventureAbilityModifiers>  abilityModifiers = new List<AdventureAbilityModifiers>();
        public List<GameObject> fireAnimations = new List<GameObject>();
        /// <summary>
        /// These three are products of all modifier multipliers, each floored at 0.01 by
        /// RecalculateModifiers.
        /// </summary>
        public double                           speedModifier          = 1;
        public double                         damageDealtModifier      = 1;
        public double                           damageReceivedModifier = 1;
        /// <summary>
        /// Divisor for the paused fill of the progress ring. At the default of 1, any pause count
        /// of 1 or more shows a full ring.
        /// </summary>
        public int            maxPauseCount = 1;

        public CharacterAdventureEntity()
        {
            // DealDamage is applied only to targets carrying this type, through the switch in the
            // attack actions.
            gameEntityType = GameEntityType.AdventureCharacter;
        }

        public bool IsManualTargeting { get; set; }
        public bool IsManualPower     { get; set; }
        public bool IsManualItem      { get; set; }

        /// ================================== Interface Requirements ==================================

        public double Shield { get; set; }

        public override double Hp
        {
            // A fractional remainder between 0 and 1 reports as 1, so 0.4 reads as 1. Zero and
            // negative values are returned unchanged.
            get { return Character.Hp > 0 && Character.Hp < 1 ? 1 : Character.Hp; }
            // Routing the setter through SetHP makes every Hp write run the death or resurrection
            // check and refresh the UI.
            set { SetHP(value); }
        }

        public override double MaxHp => Character.MaxHp;

        /// <summary>
        /// Characters never carry a shield in this mode.
        /// </summary>
        public double MaxShield => 0;

        /// <summary>
        /// Null when shipEntity is not a ShipBattleEntity.
        /// </summary>
        public ShipBattleEntity ShipBattleEntity => shipEntity as ShipBattleEntity;

        /// ================================== Adventure  Requirements ==================================

        public virtual void SetHP(double newHP)
        {
            // An exact 0 counts as lethal, just as negative values do.
            if (newHP <= 0)
            {
                // Assumes Character is a PSBattleCharacter at this point.
                var adventureBattleCharacter = Character as PSBattleCharacter;

                if (adventureBattleCharacter.Resurrect)
                {
                    // Resurrection restores a flat 100 Hp, whatever MaxHp is. The Resurrect flag
                    // is not cleared here.
                    newHP = 100;
                    SingletonManager<SoundManager>.Instance.PlaySound("Hallelujah.ogg", transform.position);
                }
                else
                {
                    newHP = 0;
                    // CharacterDie runs before Character.Hp is written, so code reacting to the
                    // death still reads the previous Hp.
                    CharacterDie();
                }
            }

            Character.Hp = newHP;
            UpdateUI();
        }

        public virtual int FriendlyCountWithReference(GameEntity gameEntity)
        {
            // Always 0 for this base entity.
            return default;
        }

        public virtual int EnemyCountWithReference(GameEntity gameEntity)
        {
            // Always 0 for this base entity.
            return default;
        }

        /// ================================== End Interface Requirements ==================================

        public override PSCharacter Character
        {
            get
            {
                return _psCharacter;
            }
            set
            {
                _psCharacter = value;
                
                // Refreshes the visuals first, so the level-up icon below is judged against the
                // new character.
                CharacterUpdate();

                var adventureBattleCharacter = _psCharacter as PSBattleCharacter;
                
                if (adventureBattleCharacter?.PSShip != null)
                {
                    // The level-up icon shows only for characters with a ship, only outside a
                    // running battle, and only if the character can level up.
                    SetLevelUpIconState(SingletonManager<BattleManager>.Instance.currentBattle == null &&
                                        adventureBattleCharacter.CanLevelUp);
                }
            }
        }

        public override int Id => Character.CharacterId;

        public override int PauseCount          
        { 
            get => _pauseCount;
            set {
                // The ice effect spawns only when the count rises. Going from 0 to 2 plays it
                // once, and going from 2 to 1 does not.
                if (value > _pauseCount)
                {
                    var impactAnimation = SingletonManager<AnimationManager>.Instance.GetAnimationByKey("iceEffectAnimation");

                    SingletonManager<AnimationManager>.Instance.CreateAnimationObject(
                        impactAnimation,            // animation
                        "AnimationObject",          // game object name
                        transform.position,         // position
                        transform);                 // parent transform

                }
                // Any positive pause paints the ring blue. Reaching 0 restores the team colours
                // through ResetColors.
                if (value > 0)
                {
                    SetGroundCircleColor(Color.blue);
                }
                else
                {
                    ResetColors();
                }
                _pauseCount = value; 
            }
        }
        
        /// <summary>
        /// Interpolates between walking and running speed by STA as a percentage. With walk 2, run
        /// 6 and STA 50, the result is (6−2)·0.5+2 = 4.
        /// </summary>
        public double CharacterSpeed => (Character.CharacterDesign.RunSpeed - Character.CharacterDesign.WalkingSpeed) * (Character.currentStats.STA / 100.0) + Character.CharacterDesign.WalkingSpeed;

        /// <summary>
        /// Divides 80 ticks by effective speed, truncates, adds frameModifier and floors at 1.
        /// Speed 4 with modifier 1 gives 20 frames, and a frameModifier of −25 then clamps to 1.
        /// </summary>
        public int RequiredFramesForAction => Mathf.Max(1, (int)(80 / (CharacterSpeed * speedModifier)) + frameModifier);

        /// <summary>
        /// While paused, the fill is PauseCount/maxPauseCount. Otherwise it is an integer
        /// percentage scaled to 0..1, so 7 of 20 gives 700/20 = 35, which is 0.35, and 1 of 3
        /// truncates to 0.33.
        /// </summary>
        public float CurrentActionProgress => PauseCount > 0 ? Mathf.Clamp(PauseCount / (float)maxPauseCount, 0, maxPauseCount) : actionProgress * 100 / RequiredFramesForAction / 100.0f;

        protected override void Start()
        {
            // Does not call base.Start. It caches the bar's starting colour, which ResetToDefault
            // restores, and loads the level-up icon sprite.
            SpriteManager spriteManagerInstance = SingletonManager<SpriteManager>.Instance;
            barColor = bar.GetComponent<Image>().color;
            Singleton<SharedManager>.Instance.SetImageWithUnitySprite(levelUpIcon.GetComponent<Image>(), spriteManagerInstance.GetSpriteByKey("characterLevelUpSign"), false, Image.Type.Simple);
        }
        
        void OnEnable()
        {
        }

        /// ================================== Character Methods ==================================
        public void AddAbilityModifier(AdventureAbilityModifiers newAbilityModifier)
        {
            // Looks up an existing modifier of the same abilityType, so a reapplied effect
            // refreshes instead of stacking.
            var index = abilityModifiers.FindIndex(item => item.abilityType == newAbilityModifier.abilityType);
            if (index >= 0)
            {
                if (abilityModifiers[index].effectObject != null)
                {
                    // Destroys the old modifier's visual before replacing it, since the new entry
                    // carries its own effectObject.
                    Destroy(abilityModifiers[index].effectObject);
                }
                abilityModifiers[index] = newAbilityModifier;
            }
            else
            {
                abilityModifiers.Add(newAbilityModifier);
            }
            // Recomputes the multipliers after every change, so the derived fields never lag the
            // list.
            RecalculateModifiers();
        }

        /// <summary>
        /// The default false removes negative modifiers, and true removes positive ones.
        /// </summary>
        public void ClearAbilityModifiers(bool positive = false)
        {
            // Iterates over a snapshot so entries can be removed from the live list during the
            // loop.
            foreach (AdventureAbilityModifiers ability in abilityModifiers.ToArray())
            {
                if (ability.positive == positive)
                {
                    Destroy(ability.effectObject);
                    abilityModifiers.Remove(ability);
                }
            }
            RecalculateModifiers();
        }

        public void RecalculateModifiers()
        {
            // Resets to neutral values before folding, so repeated calls never compound.
            frameModifier = 0;
            speedModifier = 1;
            damageDealtModifier = 1;
            damageReceivedModifier = 1;
            for (int i = 0; i < abilityModifiers.Count; i++)
            {
                // Frame offsets add, while the other factors multiply and are floored at 0.01
                // after each step. Two 0.5 speed modifiers give 0.25, and a 0 factor gives 0.01
                // instead of zero.
                frameModifier += abilityModifiers[i].frameModifier;
                speedModifier = Math.Max(0.01, speedModifier * abilityModifiers[i].speedModifier);
                damageDealtModifier = Math.Max(0.01, damageDealtModifier * abilityModifiers[i].damageModifier);
                damageReceivedModifier = Math.Max(0.01, damageReceivedModifier * abilityModifiers[i].defenseModifier);
            }
            // Refreshes the progress ring, because the speed and frame changes alter
            // RequiredFramesForAction.
            UpdateUI();
        }

        public virtual void PassiveStatusCheck()
        {
            // Each call while burning counts one tick toward the 20-tick damage interval.
            if (fireLength > 0)
            {
                fireCounter++;
                fireLength--;
            }
            else
            {
                // Once the fire has run out, each fire image fades to clear over 0.5 s and is then
                // destroyed. The list is emptied at once, so ApplyFireAnimation can build a new
                // set.
                for (int i = 0; i < fireAnimations.Count; i++)
                {
                    Image fireImage = fireAnimations[i].GetComponent<Image>();
                    if (fireImage != null)
                    {
                        // Copies the element into a local so the completion callback destroys this
                        // fire and not a later one.
                        GameObject thisFireAnimation = fireAnimations[i];
                        Tween.Color(fireImage, Color.clear, 0.5f, 0, null, Tween.LoopType.None, null, () => {
                            Destroy(thisFireAnimation);
                        });
                    }
                }
                fireAnimations.Clear();
            }
            // The counter carries over between burns. With fireLength 30, damage lands on tick 20
            // and 10 ticks remain counted, so the next burn deals damage after 10 more ticks.
            if (fireCounter == 20) // take fire damage every 20 frames
            {
                TakeFireDamage(50);
                fireCounter = 0;
            }
        }

        public virtual void AICheck()
        {
        }

        public virtual void RunCommand(PSCommand psCommand)
        {
        }

        public virtual bool AdventureCheck()
        {
            // Dead entities never advance or act.
            if (IsAlive == false)
            {
                return false;
            }

            // Returns true once progress reaches the requirement. Progress stays there, so the
            // check keeps returning true until an action resets actionProgress.
            if (actionProgress < RequiredFramesForAction)
            {
                actionProgress++;
                UpdateUI();
                return false;
            }

            UpdateUI();

            return true;
        }

        public virtual void RunCommands()
        {
        }

        public virtual void RunNextFrame()
        {
        }

        public virtual void RunActions()
        {
        }

        public void TakeFireDamage(double damage)
        {
            // Fire resistance RST, truncated to an integer, acts as a percentage reduction. With
            // 50 damage and RST 20, the result is 50·80/100 = 40.
            double finalDamage = damage * (100 - (int)Character.currentStats.RST) / 100.0;
            Debug.LogWarning(this.name + " takes fire damage: " + finalDamage);
            // Goes through the Hp setter, so fire can kill or resurrect the character.
            Hp = Hp - finalDamage;
            UpdateUI();
        }

        public virtual void SetStunAnimation(bool state)
        {
            // Only the clearing path does anything; a true state does nothing here. The field is
            // nulled before fading, so later calls and CharacterDie leave the fading object alone.
            if (!state && freezeAnimation != null)
            {
                var tempObj = freezeAnimation;
                freezeAnimation = null;
                Queue<Action> actions = new Queue<Action>();
                actions.Enqueue(() => {
                    Destroy(tempObj);
                });
                // Fades the freeze object out over 0.5 s, then runs the queued action that
                // destroys it.
                StartCoroutine(Singleton<SharedManager>.Instance.FadeImageCoroutine(tempObj, 0, 0.5f, false, 0.0f, true, actions));
            }
        }

        public virtual void StopWorking()
        {
        }

        public virtual void KeepWorking()
        {
        }

        public override void UpdateUI()
        {
            base.UpdateUI();

            // Runs after the base refresh, so the ring reflects any modifier or pause changes made
            // before this call.
            groundCircleProgress.GetComponent<Image>().fillAmount = CurrentActionProgress;
        }

        public override void ResetToDefault()
        {
            // Restores the bar colour cached in Start, resets every part to its standard sprites,
            // and marks each part inactive.
            SetBarColor(barColor);
            groundCircle.SetActive(false);
            for (int i = 0; i < parts.Length; i++)
            {
                Singleton<SharedManager>.Instance.SetImageWithUnitySprite(parts[i].GetComponent<Image>(), parts[i].PSCharacterPart.StandardSprite);
                Singleton<SharedManager>.Instance.SetImageWithUnitySprite(parts[i].border.GetComponent<Image>(), parts[i].PSCharacterPart.StandardBorderSprite);
                parts[i].active = false;
            }
            ResizeGameObject();
        }

        public override void ResizeGameObject()
        {
            // The container takes the widest part's width and the sum of part heights. Parts of
            // 20×10, 24×12 and 22×8 give 24×30.
            float newWidth = 0f;
            float newHeight = 0f;

            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].gameObject.GetComponent<RectTransform>().rect.width > newWidth)
                {
                    newWidth = parts[i].gameObject.GetComponent<RectTransform>().rect.width;
                }

                newHeight += parts[i].gameObject.GetComponent<RectTransform>().rect.height;
            }
            container.GetComponent<RectTransform>().sizeDelta = new Vector2(newWidth, newHeight);
        }

        public override void BorderColorTo(Color color, float time, AnimationCurve easeType = null)
        {
            // Tweens from the current border colour of part 2, the leg, to the target colour,
            // applying each step to every part through UpdateBorderColor.
            Tween.Value(parts[2].border.GetComponent<Image>().color, color, UpdateBorderColor, time, 0, easeType ?? Tween.EaseLinear);
        }

        public void UpdateBorderColor(Color color)
        {
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i].border.GetComponent<Image>().color = color;
            }
        }

        public override void CharacterDie()
        {
            // Drops defence and shrinks the shield so a dead character shows no guard.
            defending = false;
            HideDefendShield();

            // Stops the dead character from taking clicks or UI interaction.
            GetComponent<CanvasGroup>().blocksRaycasts = false;
            GetComponent<CanvasGroup>().interactable = false;

            superPowerIcon.SetActive(false);

            if (groundCircle != null)
            {
                groundCircle.SetActive(false);
            }
            if (freezeAnimation != null)
            {
                Destroy(freezeAnimation);
            }
            // Indices into parts, matching the head, body and leg order used throughout this
            // method.
            int head = 0;
            int body = 1;
            int leg = 2;
            // Halts part animations, tinting and value tweens keyed on this transform, so nothing
            // recolours the corpse after ApplyGroupColor.
            StopAllPartAnimations();
            tinting = false;
            StopCoroutine("TintAnimation");
            Tween.Stop(gameObject.transform.GetInstanceID(), Tween.TweenType.Value);
            ApplyGroupColor();

            // Skips the explosion effects and sound only in BattleScene while the BattleManager is
            // frame skipping.
            var fullFxAnimation = SceneManager.GetActiveScene().name != "BattleScene" || !SingletonManager<BattleManager>.Instance.frameSkipping;

            PSAnimation animation = SingletonManager<AnimationManager>.Instance.GetAnimationByKey("CrewDeath");

            // When Character.IsAvailable is true, the body and head are hidden and each explodes.
            // Otherwise only the leg is hidden and explodes.
            if (Character.IsAvailable)
            {
                parts[body].active = false;
                parts[body].SetState(false);
                if (animation != null)
                {
                    if (fullFxAnimation)
                    {
                        var bodyExplodeAnimation = SingletonManager<AnimationManager>.Instance.CreateAnimationObject(
                        animation, //animation
                        "AnimationObject",       // game object name
                        parts[body].gameObject.transform.position, //position
                        transform,   // parent transform
                        false);                  // destroy on finish
                        // The spawned explosion is renamed so it can be told apart from other
                        // AnimationObjects under this transform.
                        bodyExplodeAnimation.name = "BodyExplodeAnimation";
                    }
                }
                parts[head].active = false;
                parts[head].SetState(false);

                if (animation != null)
                {
                    if (fullFxAnimation)
                    {
                        var headExplodeAnimation = SingletonManager<AnimationManager>.Instance.CreateAnimationObject(
                        animation, //animation
                        "AnimationObject",       // game object name
                        parts[head].gameObject.transform.position, //position
                        transform,   // parent transform
                        false);                  // destroy on finish
                        headExplodeAnimation.name = "HeadExplodeAnimation";
                    }
                }
            }
            else
            {
                parts[leg].active = false;
                parts[leg].SetState(false);

                if (animation != null)
                {
                    if (fullFxAnimation)
                    {
                        var legExplodeAnimation = SingletonManager<AnimationManager>.Instance.CreateAnimationObject(
                        animation, //animation
                        "AnimationObject",       // game object name
                        parts[leg].gameObject.transform.position, //position
                        transform,   // parent transform
                        false);                  // destroy on finish
                        legExplodeAnimation.name = "LegExplodeAnimation";
                    }
                }
            }

            // Listeners run before IsAlive is cleared and, when called through SetHP, before the
            // Hp of 0 is stored.
            characterDeathDelegate?.Invoke(this);

            IsAlive = false;

            // Marks the leg inactive on both branches, along with hiding the health bar frame.
            parts[leg].active = false;
            barFrame.SetActive(false);

            if (fullFxAnimation)
            {
                SingletonManager<SoundManager>.Instance.PlaySound("CharacterExplosion.wav",
                    gameObject.transform.position);
            }
        }

        public void SetGroundCircleColor(Color color)
        {
            // The base ring gets half the alpha of the colour passed in, while the progress fill
            // gets it unchanged.
            groundCircle.GetComponent<Image>().color = new Color(color.r, color.g, color.b, color.a / 2.0f);
            groundCircleProgress.GetComponent<Image>().color = color;
        }

        public void ResetColors()
        {
            // Team 2 is drawn red, and every other team value is drawn green.
            SetCharacterPartBorderColor(adventureTeam == 2 ? CharacterPartBorderColor.Red : CharacterPartBorderColor.Green);
            SetGroundCircleColor(adventureTeam == 2 ? Color.red : Color.green);
            ApplyGroupColor();
        }

        public void AdventureWaitAction()
        {
            // Waiting keeps half the progress, so the next turn comes sooner. A requirement of 20
            // leaves 10, and a requirement of 1 gives max(1, 0) = 1.
            actionProgress = Mathf.Max(1, RequiredFramesForAction / 2);
            ResetColors();
            // Waiting still counts as a finished turn, so modifiers tick and may expire.
            TurnEnd();
        }

        // Fire Damage
        public void TakeBurnDamage(double damage)
        {
            // Damage is applied before the animation lookup, so it lands even when the "Fire2"
            // animation is missing. The animation plays for any amount, including 0.
            Hp = Hp - damage;
            PSAnimation animation = SingletonManager<AnimationManager>.Instance.GetAnimationByKey("Fire2");
            if (animation == null)
            {
                return;
            }
            // Supplies the AnimationObject resource when the prefab is missing or uses a
            // SpriteRenderer, and passes null otherwise.
            animation.CreatePrefab(animation.prefab == null || animation.prefab.GetComponent<SpriteRenderer>() ? Resources.Load("AnimationObject") as GameObject : null);

            // Parented to this entity's parent rather than to the entity, then placed at the
            // container's position.
            GameObject newFireObject = Instantiate(animation.prefab, transform.parent);
            newFireObject.name = name + "FireWalkBurn";
            newFireObject.transform.localScale = Vector3.one;
            newFireObject.transform.position = container.transform.position;
            newFireObject.GetComponent<AnimationObject>().anim = animation.prefab.GetComponent<AnimationObject>().anim;
            newFireObject.GetComponent<AnimationObject>().PlayAnimation(false, true);
        }

        public void TurnEnd()
        {
            // Every modifier applies its damageReceived as burn damage and loses one turn.
            // Modifiers whose turnsLeft reaches 0 or below are removed together with their effect
            // object.
            foreach (AdventureAbilityModifiers ability in abilityModifiers.ToArray())
            {
                TakeBurnDamage(ability.damageReceived);
                ability.turnsLeft--;
                if (ability.turnsLeft <= 0)
                {
                    if (ability.effectObject != null)
                    {
                        Destroy(ability.effectObject);
                    }
                    abilityModifiers.Remove(ability);
                }
            }
            // Recomputes the multipliers once the expired entries are gone.
            RecalculateModifiers();
        }

        public void AdventureAbilityAction()
        {
            // Spends the charge, keeping the flag and the powerCharge visual in step.
            charged = false;
            powerCharge.SetActive(false);
        }

        public void AdventureChargeAction()
        {
            // The charged flag and the powerCharge visual are set together.
            charged = true;
            powerCharge.SetActive(true);
        }

        public void AdventureRestartActionTimer()
        {
            // Unlike AdventureWaitAction, a restart keeps no progress.
            actionProgress = 0;
            ResetColors();
            TurnEnd();
        }

        public void DealDamage(CharacterAdventureEntity attackedCharacter, double damageDealt, bool ignoreDefense = false)
        {
            // Defence halves the base value before the multipliers apply. ATK 10 against a
            // defender becomes 5, then 5×1×100×1.5 = 750 Hp lost when the target's received
            // modifier is 1.5.
            if (attackedCharacter.defending == true && ignoreDefense == false)
            {
                damageDealt = damageDealt / 2;
            }
            // Written through the target's Hp setter, so the target's death or resurrection is
            // handled there.
            attackedCharacter.Hp = attackedCharacter.Hp - (damageDealt * damageDealtModifier * 100 * attackedCharacter.damageReceivedModifier);

            attackedCharacter.UpdateUI();
        }

        public void AdventureAttackAction(GameEntity target, Action endAction)
        {
            // A normal attack deals ATK, while AdventureCriticalAttackAction deals ABL. Targets
            // that are not adventure characters only see the shot.
            WieldWeapon(wield: true);
            FireWeaponAtTargetInAdventure(target, "CharacterShootsLaser");
            switch (target.gameEntityType)
            {
                case GameEntityType.AdventureCharacter:
                    CharacterAdventureEntity attackedCharacter = target as CharacterAdventureEntity;

                    DealDamage(attackedCharacter, Character.currentStats.ATK);
                    break;
                default:
                    break;
            }

            // endAction runs 0.5 s later, whatever kind of target was hit.
            StartCoroutine(Singleton<SharedManager>.Instance.DelayActionCoroutine(endAction, 0.5f));
        }

        public void AdventureCriticalAttackAction(GameEntity target, Action endAction)
        {
            WieldWeapon(wield: true);
            FireWeaponAtTargetInAdventure(target, "BlasterAnimation_middile");

            switch (target.gameEntityType)
            {
                case GameEntityType.AdventureCharacter:

                    CharacterAdventureEntity attackedCharacter = target as CharacterAdventureEntity;

                    // The critical variant uses the ABL stat and a different beam animation, with
                    // the same damage rules as a normal attack.
                    DealDamage(attackedCharacter, Character.currentStats.ABL);
                    break;

                default:
                    break;
            }

            StartCoroutine(Singleton<SharedManager>.Instance.DelayActionCoroutine(endAction, 0.5f));
        }

        public void FireWeaponAtTargetInAdventure(GameEntity target, string animationKey = "CharacterShootsLaser")
        {
            SingletonManager<SoundManager>.Instance.PlaySound("crewLaser.wav", transform.position);

            PSAnimation animation = SingletonManager<AnimationManager>.Instance.GetAnimationByKey(animationKey);
            // Supplies the AnimationObject resource only when the animation has no prefab yet.
            animation.CreatePrefab(animation.prefab == null
                ? Resources.Load("AnimationObject") as GameObject
                : null);

            GameObject newLaserObject = Instantiate(animation.prefab, transform.parent);
            // Being the first sibling draws the beam behind the other UI siblings.
            newLaserObject.transform.SetAsFirstSibling();
            newLaserObject.name = name + "LaserFire";

            // The pivot sits on the weapon end: the left edge when the entity faces right
            // (positive x scale) and the right edge when it faces left.
            if (transform.localScale.x > 0)
            {
                newLaserObject.GetComponent<RectTransform>().pivot = new Vector2(0f, 0.5f);
            }
            else
            {
                newLaserObject.GetComponent<RectTransform>().pivot = new Vector2(1f, 0.5f);
            }

            // Starts at the body part's wield item and is then raised 3 units.
            newLaserObject.transform.position = parts[1].wieldItem.transform.position;
            //adjust location to be higher
            newLaserObject.transform.localPosition = newLaserObject.transform.localPosition + new Vector3(0, 3, 0);
            // The x scale is the horizontal gap divided by the prefab width, so a 150-unit gap and
            // a 50-wide beam give scale 3. Local positions are compared, which assumes the target
            // shares this entity's parent.
            float difference = Mathf.Abs(newLaserObject.transform.localPosition.x - target.transform.localPosition.x) /
                               newLaserObject.GetComponent<RectTransform>().rect.width;
            newLaserObject.transform.localScale = new Vector3(difference, transform.localScale.y, 1);
            newLaserObject.GetComponent<AnimationObject>().anim = animation.prefab.GetComponent<AnimationObject>().anim;
            newLaserObject.GetComponent<AnimationObject>().PlayAnimation(false, true);
        }

        public void HealAnimation()
        {
            // Spawns three particle bursts of 5, 10 and 15 particles that rise at speed 30 and are
            // removed after 1 s.
            GameObject prefabObject = Resources.Load("ParticleObject") as GameObject;
            for (int i = 1; i <= 3; i++)
            {
                Sprite sprite =
                    Resources.Load($"Props/charactersUpgradeEffect{i}", typeof(Sprite)) as Sprite;
                var newParticle = Instantiate(prefabObject, this.gameObject.transform);

                var particleComponent = newParticle.GetComponent<ParticleSystem>();

                ParticleSystem.MainModule mainModule = particleComponent.main;
                mainModule.maxParticles = i * 5;

                ParticleSystem.VelocityOverLifetimeModule velocityModules = particleComponent.velocityOverLifetime;
                velocityModules.y = 30;

                ParticleSystem.EmissionModule emissionModule = particleComponent.emission;
                // Sets the emission rate to the maximum count divided by duration, so each burst
                // spreads its particles across one cycle.
                emissionModule.rateOverTime = mainModule.maxParticles / particleComponent.main.duration;

                UIParticleSystem uiParticleSystem = newParticle.GetComponent<UIParticleSystem>();
                uiParticleSystem.particleSprite = sprite;
                newParticle.transform.localScale = Vector3.one;
                // Each burst starts at a random x between 0 and the truncated Width, on the
                // entity's baseline.
                Vector3 spawnPosition = new Vector3(UnityEngine.Random.Range(0f, (int)Width), 0, 0);

                newParticle.transform.localPosition = spawnPosition;
                newParticle.AddComponent<TimedLife>().lifetime = 1f;
            }
        }

        /// <summary>
        /// Spawns five bursts of 5 to 25 particles that rise slowly at speed 10 and last 5 s.
        /// </summary>
        public override void RunLevelUpEffect()
        {
            for (int i = 1; i <= 5; i++)
            {
                Sprite sprite =
                    Resources.Load($"Props/charactersUpgradeEffect{i}", typeof(Sprite)) as Sprite;
                var newParticle = Instantiate(particlePrefab, this.gameObject.transform);

                var particleComponent = newParticle.GetComponent<ParticleSystem>();

                ParticleSystem.MainModule mainModule = particleComponent.main;
                mainModule.maxParticles = i * 5;

                ParticleSystem.VelocityOverLifetimeModule velocityModules = particleComponent.velocityOverLifetime;
                velocityModules.y = 10;

                ParticleSystem.EmissionModule emissionModule = particleComponent.emission;
                emissionModule.rateOverTime = mainModule.maxParticles / particleComponent.main.duration;

                UIParticleSystem uiParticleSystem = newParticle.GetComponent<UIParticleSystem>();
                uiParticleSystem.particleSprite = sprite;
                newParticle.transform.localScale = Vector3.one;
                // Spreads the bursts 5 units past either half-width. A Width of 40 gives x from
                // −25 to 25, and y varies within ±5.
                float randomX = Width / 2 + 5;
                Vector3 spawnPosition = new
                    Vector3(UnityEngine.Random.Range(-randomX, randomX), UnityEngine.Random.Range(-5f, 5f), 0);
                newParticle.transform.localPosition = spawnPosition;
                newParticle.AddComponent<TimedLife>().lifetime = 5f;
            }
        }
        //Defend Shield
        public void ShowDefendShield()
        {
            // Starts from zero scale so the shield visibly grows to full size over 0.5 s.
            defendShield.SetActive(true);
            defendShield.transform.localScale = new Vector3(0, 0, 1);
            Tween.LocalScale(defendShield.transform, Vector3.one, 0.5f, 0, Tween.EaseLinear);
        }

        public void HideDefendShield()
        {
            // Shrinks the shield over 0.5 s and deactivates it in the completion callback.
            Tween.LocalScale(defendShield.transform, new Vector3(0, 0, 1), 0.5f, 0, Tween.EaseLinear, Tween.LoopType.None, null, DeactivateDefendShield);
        }

        public void DeactivateDefendShield()
        {
            defendShield.SetActive(false);
        }

        public int CreateFireAnimation(PSAnimation firePsAnimation, int currentLength)
        {
            // Places one fire measured from the container's right edge at x = width − (fireWidth/2
            // + currentLength) and returns currentLength + fireWidth. With width 60 and fires 20
            // wide, the centres fall at 50, 30 and 10, and the returned lengths are 20, 40 and 60.
            int newLength = currentLength;
            float fireWidth = 1f;
            float width = 25;
            GameObject newFire = Instantiate(firePsAnimation.prefab, container.transform);
            try
            {
                newFire.name = name + "Fire";
                newFire.transform.localScale = Vector3.one;
                newFire.GetComponent<RectTransform>().pivot = new Vector3(0.5f, 0);
                newFire.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                newFire.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
                // Flooring the width at 1 makes every call advance the length, which is what ends
                // the loop in ApplyFireAnimation.
                fireWidth = Mathf.Max(newFire.GetComponent<RectTransform>().rect.width, 1);
                // The container width is floored at 25.
                width = Mathf.Max(container.GetComponent<RectTransform>().sizeDelta.x, 25);
                newFire.GetComponent<RectTransform>().anchoredPosition = new Vector2(width - ((fireWidth / 2) + newLength), 0);
                newFire.GetComponent<AnimationObject>().anim = firePsAnimation.prefab.GetComponent<AnimationObject>().anim;
                newFire.GetComponent<AnimationObject>().PlayAnimation(true, false);
            }
            catch
            {
                // On failure the error is logged and the length still advances, using whatever
                // fireWidth was read, 1 by default.
                Debug.LogError("Create Fire Animation failed.");
            }
            newLength += (int)fireWidth;
            // A fire that would pass the container width is destroyed. Only kept fires are tracked
            // for fading by PassiveStatusCheck.
            if (newLength > width)
            {
                Destroy(newFire);
            }
            else
            {
                fireAnimations.Add(newFire);
            }

            return newLength;
        }

        public void ApplyFireAnimation()
        {
            // Builds fires only when none are active, so repeated calls during a burn add nothing.
            if (fireAnimations.Count == 0 && container != null)
            {
                int i = 0;
                PSAnimation firePsAnimation = SingletonManager<AnimationManager>.Instance.GetAnimationByKey("Fire1");
                firePsAnimation.CreatePrefab(firePsAnimation.prefab == null ? Resources.Load("AnimationObject") as GameObject : null);
                // Fills about 80% of the container width. A 100-wide container with 20-wide fires
                // stops after four fires, at i = 80.
                while (i < container.GetComponent<RectTransform>().sizeDelta.x * 0.8f)
                {
                    i = CreateFireAnimation(firePsAnimation, i);
                }
            }
        }
    }
}
