/*
 * Drives a crew member's view from its PSCharacter data. It maps the data's parts onto the head,
 * body and leg part objects and switches their sprites by status. It also shows level, merge
 * state, notifications, borders and worn items. Setting Character copies the parts and refreshes
 * everything, so the child objects must already exist, as CrewViewBuilder creates them. Coroutines
 * run wandering, tinting, the level-up blink, the hold-to-open stats panel and countdown timers,
 * each tied to a flag or a kept Coroutine so it can be stopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pixelplacement;
using PixelStarships.PetEntities;
using UnityEngine;
using UnityEngine.UI;

namespace PixelStarships
{
    /// <summary>
    /// A crew member's view: its parts (0 head, 1 body, 2 leg), bar, icons, timers and pet. The
    /// UI and adventure views override much of it; the main ship view uses it as it is.
    /// </summary>
    public class CharacterEntity : GameEntity
    {
        /// <summary>
        /// ApplyGroupColor applies these border colors. A part whose color is missing from this
        /// table keeps its current border color.
        /// </summary>
        private static readonly Dictionary<CharacterPartBorderColor, Color> BorderColors = new Dictionary<CharacterPartBorderColor, Color>
        {
            { CharacterPartBorderColor.None, Color.black },
            { CharacterPartBorderColor.Green, Color.green },
            { CharacterPartBorderColor.Red, Color.red },
            { CharacterPartBorderColor.Yellow, Color.yellow }
        };

        /// <summary>
        /// Parts are indexed 0 head, 1 body, 2 leg throughout. The leg's active flag means walking,
        /// and the body holds weapons.
        /// </summary>
        public CharacterPartObject[] parts;
        public GameObject container;
        public GameObject bar;
        public GameObject barFrame;
        public GameObject barText;
        public Color barColor = Color.green;
        public GameObject levelUpIcon;
        public GameObject superPowerIcon;
        public GameObject accessory;
        public GameObject mergeImage;
        public GameObject notification;
        public GameObject notificationIcon;
        public GameObject notificationText;
        public GameObject bubbleFrame;
        public GameObject bubbleIcon;
        public GameObject petContainer;
        public GameObject pet;
        public PetEntity petEntity;
        public GameObject particlePrefab;
        public ShipEntity shipEntity;
        public RoomEntity delegateRoomEntity;
        public RoomEntity CurrentRoom;
        public List<Vector3> path;
        public SortType sortType;
        public bool flipped;
        public bool wander;
        public bool tinting;
        public bool showingStatsPanel;
        public bool IsAlive = true;
        protected bool _showHp;
        /// <summary>
        /// Read and written through PauseCount, which views may override.
        /// </summary>
        protected int _pauseCount;
        protected PSCharacter _psCharacter;
        /// <summary>
        /// These handles let StopWander, SetLevelUpIconState and ForceDonationExpire stop the
        /// routine they started.
        /// </summary>
        private Coroutine wanderRoutine;
        private Coroutine levelUpGlow;
        private Coroutine notificationTimer;

        /// <summary>
        /// The constructor only stores _showHp. The bar frame is shown or hidden only when ShowHp
        /// is set.
        /// </summary>
        public CharacterEntity(bool showHp)
        {
            _showHp = showHp;
            gameEntityType = GameEntityType.Character;
        }

        public float Width => container.GetComponent<RectTransform>().sizeDelta.x;

        public virtual PSCharacter Character
        {
            get => _psCharacter;
            // The setter calls CharacterUpdate, which copies parts and refreshes the UI. Parts,
            // bar text and merge image must therefore exist before the first assignment.
            set
            {
                _psCharacter = value;
                CharacterUpdate();
            }
        }

        public virtual bool IsUI => false;

        public virtual bool ShowHp
        {
            get => _showHp;
            // Unlike the constructor, the setter also shows or hides the bar frame, together with
            // the level text under it.
            set
            {
                _showHp = value;
                barFrame.SetActive(value);
            }
        }

        /// <summary>
        /// Reads and writes go straight to Character, which must be set.
        /// </summary>
        public virtual double Hp
        {
            get => Character.Hp;
            set => Character.Hp = value;
        }

        public virtual double MaxHp => Character.MaxHp;

        public virtual int PauseCount
        {
            get => _pauseCount;
            set => _pauseCount = value;
        }

        /// <summary>
        /// UpdateUI runs at start only when data is present. A view that gets its Character later
        /// is refreshed by the setter instead.
        /// </summary>
        protected virtual void Start()
        {
            if (_psCharacter != null)
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// One status picks the sprite set for every part: Move walks, Attack and Action use the
        /// action sprites, and anything else stands.
        /// </summary>
        protected virtual void UpdateCharacterStatusAnim()
        {
            foreach (CharacterPartObject part in parts)
            {
                switch (Character.characterStatus)
                {
                    case CharacterStatus.Move:
                        part.ShowWalk();
                        break;
                    case CharacterStatus.Attack:
                    case CharacterStatus.Action:
                        part.ShowAction();
                        break;
                    default:
                        part.ShowStandard();
                        break;
                }
            }
        }

        /// <summary>
        /// The status is written to the character data before the parts are refreshed from it.
        /// </summary>
        private void SetStatus(CharacterStatus status)
        {
            Character.characterStatus = status;
            UpdateCharacterStatusAnim();
        }

        public virtual void CharacterUpdate()
        {
            // Copies only as many parts as both sides have. With three part objects and two data
            // parts, the leg keeps whatever it showed before.
            for (int i = 0; i < parts.Length && i < _psCharacter.parts.Count; i++)
            {
                parts[i].PSCharacterPart = _psCharacter.parts[i];
            }
            // Every part then returns to standard and inactive before the level and merge state
            // are drawn.
            ResetToDefault();
            UpdateUI();
        }

        public virtual void ResetToDefault()
        {
            foreach (CharacterPartObject part in parts)
            {
                part.ShowStandard();
                part.active = false;
            }
        }

        public virtual void ResizeGameObject()
        {
            // Sizes the container to the widest part and the summed part heights. Parts 10, 12 and
            // 14 wide, each 8 high, give 14 by 24.
            var rects = parts.Select(part => part.GetComponent<RectTransform>().rect).ToList();
            container.GetComponent<RectTransform>().sizeDelta = new Vector2(rects.Max(rect => rect.width), rects.Sum(rect => rect.height));
        }

        public virtual void UpdateUI()
        {
            // Writes the localized LV text, a colon and the level, so level 2 ends in ":2".
            barText.GetComponent<Text>().text = SingletonManager<LocalizationManager>.Instance.GetLocalizedText("LV") + ":" + Character.Level;
            // An unavailable character is shown as merging.
            SetMergeState(!Character.IsAvailable);
        }

        public virtual void UpdateBarTextColorBasedOnRarity()
        {
            // Colors are looked up by the rarity's lowercased name, such as "elite", so
            // colorPresets needs a key for every rarity in use.
            barText.GetComponent<Text>().color = Singleton<SharedManager>.Instance.colorPresets[Character.CharacterDesign.Rarity.ToString().ToLower()];
        }

        /// <summary>
        /// Parts take the opposite state of the merge image: merging hides the parts and shows the
        /// image.
        /// </summary>
        public virtual void SetMergeState(bool state)
        {
            foreach (CharacterPartObject part in parts)
            {
                part.SetState(!state);
            }
            mergeImage.SetActive(state);
        }

        public virtual void SetBorderState(bool state)
        {
            foreach (CharacterPartObject part in parts)
            {
                part.border.SetActive(state);
            }
        }

        public virtual void SetBarState(bool state)
        {
            bar.SetActive(state);
        }

        public virtual void SetBarFrameState(bool state)
        {
            barFrame.SetActive(state);
        }

        public virtual void SetBarColor(Color color)
        {
            bar.GetComponent<Image>().color = color;
        }

        /// <summary>
        /// Starts a half-second hold. Releasing does nothing, so only a drag or CloseStatsPanel
        /// clears the flag before the timer fires.
        /// </summary>
        public virtual void OnPointerDown()
        {
            showingStatsPanel = true;
            StartCoroutine(HoldTimer());
        }

        public virtual void OnPointerUp()
        {
        }

        public virtual void OnPointerBeginDrag()
        {
            CloseStatsPanel();
        }

        /// <summary>
        /// A hold that lasts half a second opens the stats panel of this crew member.
        /// </summary>
        public IEnumerator HoldTimer()
        {
            yield return new WaitForSeconds(0.5f);
            // This check lets a drag that began during the hold cancel the panel.
            if (showingStatsPanel)
            {
                TempSingleton<MainSceneUIManager>.Instance.statsPanelCharacter = Character;
            }
        }

        public void CloseStatsPanel()
        {
            showingStatsPanel = false;
            MainSceneUIManager uiManager = TempSingleton<MainSceneUIManager>.Instance;
            // A panel showing another character is left open.
            if (uiManager.statsPanelCharacter == Character)
            {
                uiManager.statsPanelCharacter = null;
            }
        }

        public virtual void CompleteInitializeAnimation()
        {
            foreach (CharacterPartObject part in parts)
            {
                part.AnimatePartForever();
            }
        }

        public void StopAllPartAnimations()
        {
            foreach (CharacterPartObject part in parts)
            {
                part.StopAllCoroutines();
            }
        }

        /// <summary>
        /// The leg is marked inactive before the status changes, so a later SwitchFacing no longer
        /// sets Move.
        /// </summary>
        public void SetLegsToIdle()
        {
            parts[2].active = false;
            SetStatus(CharacterStatus.Stand);
        }

        /// <summary>
        /// Shows or hides the body's wield item and switches every part to action or standing
        /// sprites with it.
        /// </summary>
        public void WieldWeapon(bool wield)
        {
            parts[1].wieldItem.SetActive(wield);
            SetStatus(wield ? CharacterStatus.Attack : CharacterStatus.Stand);
        }

        public virtual void BeginWander()
        {
            wanderRoutine = StartCoroutine(BeginWanderCoroutine());
        }

        /// <summary>
        /// Clears the flag, stops the routine and idles the legs, whether the crew member was
        /// walking or waiting.
        /// </summary>
        public virtual void StopWander()
        {
            wander = false;
            if (wanderRoutine != null)
            {
                StopCoroutine(wanderRoutine);
            }
            SetLegsToIdle();
        }

        /// <summary>
        /// Walks to a random point of the current room at twenty times the walking speed, then
        /// idles three to six seconds, for as long as wander stays set.
        /// </summary>
        public virtual IEnumerator BeginWanderCoroutine()
        {
            wander = true;
            // Speed is in units per second: a WalkingSpeed of 2 walks 40 units each second.
            float speed = (float)Character.CharacterDesign.WalkingSpeed * 20f;
            while (wander)
            {
                if (CurrentRoom != null)
                {
                    Rect room = CurrentRoom.GetComponent<RectTransform>().rect;
                    // Picks a target x inside the room's rectangle, offset by the room's position.
                    // For the 200-wide room at x 0 with a centred pivot, rect.x is -100, so
                    // targets fall between -100 and 100.
                    float targetX = CurrentRoom.transform.localPosition.x + UnityEngine.Random.Range(room.x, room.x + room.width);
                    // The leg is marked active before facing, so SwitchFacing sets the Move
                    // status.
                    parts[2].active = true;
                    SwitchFacing(targetX < transform.localPosition.x);
                    while (wander && transform.localPosition.x != targetX)
                    {
                        Vector3 position = transform.localPosition;
                        // The step is clamped to the distance left, so the last frame lands
                        // exactly on targetX and the loop ends. At 40 units a second and 1/60 s
                        // frames, a step is about 0.67.
                        float step = Mathf.Min(Mathf.Abs(targetX - position.x), speed * Time.deltaTime);
                        transform.localPosition = new Vector3(position.x + (targetX > position.x ? step : -step), position.y, position.z);
                        yield return null;
                    }
                    // Arrival or a cleared wander flag idles the legs before the wait.
                    SetLegsToIdle();
                }
                // The coroutine also waits when there is no room, so the loop never spins without
                // yielding.
                yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 6f));
            }
        }

        /// <summary>
        /// Flipped faces left. A leg marked active walks, so facing for it sets the walk status.
        /// </summary>
        public void SwitchFacing(bool flip)
        {
            // The facing is stored first, and the sign of the scale carries it to the container.
            flipped = flip;
            SwitchFacing(flip ? -1f : 1f);
            if (parts[2].active)
            {
                SetStatus(CharacterStatus.Move);
            }
        }

        public virtual void SwitchFacing(float scale)
        {
            Vector3 localScale = container.transform.localScale;
            // Keeps the magnitude and sets only the sign. An x scale of 2 becomes -2 with scale -1
            // and stays 2 with scale 1.
            container.transform.localScale = new Vector3(Mathf.Abs(localScale.x) * scale, localScale.y, localScale.z);
        }

        /// <summary>
        /// Only records the color on each part. ApplyGroupColor or TintAnimation makes it visible.
        /// </summary>
        public void SetCharacterPartBorderColor(CharacterPartBorderColor color)
        {
            foreach (CharacterPartObject part in parts)
            {
                part.borderColor = color;
            }
        }

        public virtual void ApplyGroupColor()
        {
            foreach (CharacterPartObject part in parts)
            {
                if (BorderColors.TryGetValue(part.borderColor, out Color color))
                {
                    part.border.GetComponent<Image>().color = color;
                }
            }
        }

        /// <summary>
        /// Tweens every border to color over time seconds with no delay, using the given curve if
        /// there is one.
        /// </summary>
        public virtual void BorderColorTo(Color color, float time, AnimationCurve easeType = null)
        {
            foreach (CharacterPartObject part in parts)
            {
                Tween.Color(part.border.GetComponent<Image>(), color, time, 0, easeType);
            }
        }

        /// <summary>
        /// Passing false only clears the flag. A running tint then ends after its current pair of
        /// waits, leaving the group color.
        /// </summary>
        public virtual void TintToWhite(bool start)
        {
            tinting = start;
            if (start)
            {
                StartCoroutine(TintAnimation(1f, Color.white));
            }
        }

        /// <summary>
        /// Turns the borders to newColor and back every interval while tinting.
        /// </summary>
        public virtual IEnumerator TintAnimation(float interval, Color newColor)
        {
            // One cycle takes twice interval: tween towards newColor, wait, snap back to the group
            // color, wait.
            while (tinting)
            {
                BorderColorTo(newColor, interval);
                yield return new WaitForSeconds(interval);
                ApplyGroupColor();
                yield return new WaitForSeconds(interval);
            }
        }

        public void SetLevelUpIconState(bool state)
        {
            levelUpIcon.SetActive(state);
            // Any previous blink is stopped first so only one runs, and hiding the icon ends the
            // blink.
            if (levelUpGlow != null)
            {
                StopCoroutine(levelUpGlow);
            }
            if (state)
            {
                levelUpGlow = StartCoroutine(AnimateLevelUpReady());
            }
        }

        /// <summary>
        /// Blinks the level-up sign between yellow and white while it is shown.
        /// </summary>
        public virtual IEnumerator AnimateLevelUpReady()
        {
            Image icon = levelUpIcon.GetComponent<Image>();
            while (levelUpIcon.activeInHierarchy)
            {
                // Toggles between white and yellow. Any other starting color goes to white first.
                icon.color = icon.color == Color.white ? Color.yellow : Color.white;
                yield return new WaitForSeconds(0.5f);
            }
        }

        public virtual void RunLevelUpEffect()
        {
            SetLevelUpIconState(false);
        }

        public virtual void CharacterDie()
        {
            // The room is told first, then animations stop and the parts hide, then the ship is
            // told. IsAlive turns false last, so both handlers still see the view as alive.
            delegateRoomEntity?.CharacterDeath(this);
            StopAllPartAnimations();
            foreach (CharacterPartObject part in parts)
            {
                part.SetState(false);
            }
            shipEntity?.CharacterDie(this);
            IsAlive = false;
        }

        public virtual void RemoveGears()
        {
            // Restores each part to the character's own part, which undoes a part swapped in by an
            // item, and hides anything worn over it. The accessory and the pet are hidden as well.
            for (int i = 0; i < parts.Length && i < Character.parts.Count; i++)
            {
                parts[i].PSCharacterPart = Character.parts[i];
                parts[i].ShowStandard();
                parts[i].subPart.SetActive(false);
            }
            accessory.SetActive(false);
            pet?.SetActive(false);
        }

        /// <summary>
        /// Weapons go to the body's hand; head, body and leg items replace the part when they have
        /// one, else are worn over it; an accessory shows beside the crew member.
        /// </summary>
        public virtual void WearView(ItemDesign itemDesign, ItemSubType subType)
        {
            // Accessories never touch the parts and are shown at once.
            if (subType == ItemSubType.EquipmentAccessory)
            {
                Singleton<SharedManager>.Instance.SetImageWithUnitySprite(accessory, itemDesign.ImageSprite);
                accessory.SetActive(true);
                return;
            }
            if (subType == ItemSubType.EquipmentPet)
            {
                return;
            }
            // Head maps to 0 and leg to 2. Every other subtype, weapons included, maps to the body
            // at 1.
            int index = subType == ItemSubType.EquipmentHead ? 0 : subType == ItemSubType.EquipmentLeg ? 2 : 1;
            if (itemDesign == null)
            {
                // With no item, the part's sprites reset to standard, but its own part is not
                // restored.
                parts[index].ShowStandard();
            }
            else if (itemDesign.CharacterPartId != 0 && subType != ItemSubType.EquipmentWeapon)
            {
                // An item with its own part replaces the part, as item 3 with part 4 would, but a
                // weapon never does. Everything else is layered through the part's own WearView.
                parts[index].PSCharacterPart = itemDesign.CharacterPart;
                parts[index].ShowStandard();
            }
            else
            {
                parts[index].WearView(itemDesign.ImageSprite, subType, true);
            }
        }

        public virtual void SetNotificationIcon(SpriteDesign donateSprite)
        {
            Singleton<SharedManager>.Instance.SetImageWithUnitySprite(notificationIcon, donateSprite, false);
        }

        /// <summary>
        /// Counts down to endDate in the notification text, then runs endAction.
        /// </summary>
        public virtual IEnumerator NotificationTimer(DateTime endDate, Action endAction = null)
        {
            // Each frame shows the whole seconds left, truncated, so 90.7 seconds shows as 90.
            Text text = notificationText.GetComponent<Text>();
            DateTime now;
            // An endDate already past skips straight to showing zero and running endAction.
            while ((now = Singleton<SharedManager>.Instance.CurrentTime()) < endDate)
            {
                text.text = Singleton<SharedManager>.Instance.ConvertTimeToString((int)(endDate - now).TotalSeconds, TimeFormat.Suffix, true);
                yield return Wait.ForEndOfFrame;
            }
            text.text = Singleton<SharedManager>.Instance.ConvertTimeToString(0, TimeFormat.Suffix, true);
            endAction?.Invoke();
        }

        public void StartMergeTimer()
        {
            // Shows the notification with the egg icon and counts down to AvailableDate. On expiry
            // the character becomes available and the view redraws, which clears the merge state.
            notification.SetActive(true);
            SetNotificationIcon(SingletonManager<SpriteManager>.Instance.GetSpriteByKey("CharacterEmojiEGG"));
            notificationTimer = StartCoroutine(NotificationTimer(Character.AvailableDate, MergeTimerExpired));
        }

        public void MergeTimerExpired()
        {
            Character.IsAvailable = true;
            notification.SetActive(false);
            UpdateUI();
        }

        public void StartDonationTimer()
        {
            notification.SetActive(true);
            SetNotificationIcon(SingletonManager<SpriteManager>.Instance.GetSpriteByKey("DonatedCrewIcon"));
            // Counts down to DeploymentEndDate and then ends the deployment through
            // ForceDonationExpire.
            notificationTimer = StartCoroutine(NotificationTimer(Character.DeploymentEndDate, ForceDonationExpire));
        }

        /// <summary>
        /// Ends the deployment now; a crew member donated to this ship leaves it.
        /// </summary>
        public void ForceDonationExpire()
        {
            if (notificationTimer != null)
            {
                StopCoroutine(notificationTimer);
            }
            notification.SetActive(false);
            // The end date is set to now, so the data shows the deployment as over even when it
            // ends early.
            Character.DeploymentEndDate = Singleton<SharedManager>.Instance.CurrentTime();
            if (Character.IsDonated)
            {
                RemoveDonatedCrew(true);
            }
        }

        /// <summary>
        /// Takes the crew member out of its room, into teleportTarget when given, and destroys the
        /// view when asked.
        /// </summary>
        public virtual void RemoveDonatedCrew(bool destroy, RoomEntity teleportTarget = null)
        {
            // The view leaves the old room's list first, so it is listed in at most one room.
            CurrentRoom?.characters.Remove(this);
            if (teleportTarget != null)
            {
                CurrentRoom = teleportTarget;
                teleportTarget.characters.Add(this);
                // Moves by world position to the target room's origin.
                transform.position = teleportTarget.transform.position;
            }
            if (destroy)
            {
                Destroy(gameObject);
            }
        }

        public virtual void ShowBubbleAnimation()
        {
            // The bubble shows only while the character is unavailable, and its icon is set to the
            // egg either way.
            bubbleFrame.SetActive(!Character.IsAvailable);
            Singleton<SharedManager>.Instance.SetImageWithUnitySprite(bubbleIcon, SingletonManager<SpriteManager>.Instance.GetSpriteByKey("CharacterEmojiEGG"), false);
        }
    }
}
