/*
 * Drives the on-screen figure for one crew character: it binds the character's part data to the
 * part objects (the code treats index 0 as head, 1 as body and 2 as legs), keeps the status bar,
 * borders and icons in step with the character's state, and plays walking, tint, level-up, fade
 * and death effects. Setting Character runs CharacterUpdate, which binds parts and calls
 * ResetToDefault, which ends by resizing the container from the parts' rectangles. UpdateUI picks
 * a battle HP readout or a level or stat readout by sortType, then applies the merge look.
 * TintToWhite, TintAnimation and CharacterDie share the tinting flag and the image-colour tween
 * keyed by this transform's instance id, and each stops that tween before ApplyGroupColor restores
 * the border colours.
 */
using Pixelplacement;
using PixelStarships.PetEntities;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PixelStarships
{
    public class CharacterUIEntity : CharacterEntity, MainEntityInterface, UIEntityInterface
    {
        /// <summary>
        /// Passes false to the base constructor, so all setup of parts and sprites happens later,
        /// through the Character setter and Start.
        /// </summary>
        public CharacterUIEntity()
            : base(false)
        {
        }

        /// <summary>
        /// Chooses the HP readout over the level and stat readouts in UpdateUI, so it must be set
        /// before UpdateUI runs for the change to show.
        /// </summary>
        public bool InBattle
        {
            get;
            set;
        }

        public override PSCharacter Character
        {
            get
            {
                return this._psCharacter;
            }
            // The order matters: CharacterUpdate reads _psCharacter, so the field is stored first.
            // The level-up sign is then refreshed only for main characters that belong to a ship,
            // and it is shown only when no battle is current and CanLevelUp is true.
            set
            {
                _psCharacter = value;
                this.CharacterUpdate();
                PSMainCharacter character = this._psCharacter as PSMainCharacter;
                if (character != null && character.PSShip != null)
                {
                    this.SetLevelUpIconState(SingletonManager<BattleManager>.Instance.currentBattle == null && character.CanLevelUp);
                }
            }
        }

        public override bool IsUI
        {
            get
            {
                return true;
            }
        }

        public override bool ShowHp
        {
            get
            {
                return this._showHp;
            }
            // Hides the bar frame with CanvasGroup alpha instead of deactivating it, and also
            // turns off raycast blocking so the hidden frame does not catch taps meant for the
            // figure.
            set
            {
                this._showHp = value;
                if (this._showHp)
                {
                    this.barFrame.GetComponent<CanvasGroup>().alpha = 1f;
                    this.barFrame.GetComponent<CanvasGroup>().blocksRaycasts = true;
                }
                else
                {
                    this.barFrame.GetComponent<CanvasGroup>().alpha = 0f;
                    this.barFrame.GetComponent<CanvasGroup>().blocksRaycasts = false;
                }
            }
        }

        /// <summary>
        /// Each handled status stops all running part animations before starting the looping one,
        /// so two loops never overlap. A status not listed here returns without changes and leaves
        /// the current animation running.
        /// </summary>
        protected override void UpdateCharacterStatusAnim()
        {
            switch (this.Character.characterStatus)
            {
                case CharacterStatus.Stand:
                case CharacterStatus.Lift:
                    {
                        this.StopAllPartAnimations();
                        for (int i = 0; i < this.parts.Length; ++i)
                        {
                            this.parts[i].ShowStandard();
                            this.parts[i].AnimatePartForever();
                        }
                        return;
                    }
                case CharacterStatus.Move:
                    this.StopAllPartAnimations();
                    for (int i = 0; i < this.parts.Length; ++i)
                    {
                        this.parts[i].ShowWalk();
                        this.parts[i].AnimatePartForever();
                    }
                    return;
                case CharacterStatus.Attack:
                case CharacterStatus.Action:
                    this.StopAllPartAnimations();
                    for (int i = 0; i < this.parts.Length; ++i)
                    {
                        this.parts[i].ShowAction();
                        this.parts[i].AnimatePartForever();
                    }
                    return;
            }
        }

        /// <summary>
        /// Binds UI parts to the character's part data by index, only where both a UI part and a
        /// data part exist. Example: with three UI parts and two data parts, part 2 keeps its old
        /// binding. The 0.5 animTime is set at the same time as each binding.
        /// </summary>
        public override void CharacterUpdate()
        {
            for (int i = 0; i < this.parts.Length; i++)
            {
                if (this.parts[i] != null && i < this._psCharacter.parts.Count)
                {
                    this.parts[i].PSCharacterPart = this._psCharacter.parts[i];
                    this.parts[i].animTime = 0.5f;
                }
            }
            // Reloads the standard sprites for the parts that were just bound. This must come
            // before any gear view is applied, because it overwrites part images.
            this.ResetToDefault();

            // The ability icon's sprite id is a fixed base plus the numeric value of the design's
            // SpecialAbilityType, so the order of that enum decides which sprite is used.
            Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                this.superPowerIcon.GetComponent<Image>(), SingletonManager<SpriteManager>.Instance.GetSpriteById(2702 + (int)this._psCharacter.CharacterDesign.SpecialAbilityType), true, Image.Type.Sliced);
        }

        /// <summary>
        /// Does nothing for a character whose Hp is zero or below, so a dead figure keeps its death
        /// look. Otherwise each part gets the opposite flag to the one mergeImage gets.
        /// </summary>
        public override void SetMergeState(bool state)
        {
            if (this._psCharacter.Hp <= 0d)
            {
                return;
            }

            foreach (CharacterPartObject characterPartObject in this.parts)
            {
                characterPartObject.SetState(!state);
            }
            if (this.mergeImage != null)
            {
                this.mergeImage.SetActive(state);
            }
        }

        /// <summary>
        /// Only loads the level-up sign sprite. Whether the sign is visible is decided by
        /// SetLevelUpIconState in the Character setter.
        /// </summary>
        protected override void Start()
        {
            SpriteManager spriteManager = SingletonManager<SpriteManager>.Instance;
            Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                this.levelUpIcon.GetComponent<Image>(), spriteManager.GetSpriteByKey("characterLevelUpSign"), false);
        }

        /// <summary>
        /// An unavailable character only starts the merge timer and returns early. Donation
        /// handling runs for a character whose deployment has not expired, or one that is marked
        /// donated.
        /// </summary>
        private void OnEnable()
        {
            if (this.Character != null)
            {
                if (!this.Character.IsAvailable)
                {
                    this.StartMergeTimer();
                    return;
                }
                if (!this.Character.DeploymentExpired || this.Character.IsDonated)
                {
                    StartDonationTimer();
                    // Removed first so that re-enabling keeps one handler; OnDestroy removes it.
                    SingletonManager<AllianceManager>.Instance.leaveAllianceDelegate -= new AllianceManager.LeaveAllianceDelegate(ForceDonationExpire);
                    SingletonManager<AllianceManager>.Instance.leaveAllianceDelegate += new AllianceManager.LeaveAllianceDelegate(ForceDonationExpire);
                }
            }
        }

        /// <summary>
        /// The manager is checked first because during teardown it may already be gone. Leaving the
        /// subscription in place would let a later alliance-leave event call ForceDonationExpire on
        /// a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            if (SingletonManager<AllianceManager>.Instance != null)
            {
                SingletonManager<AllianceManager>.Instance.leaveAllianceDelegate -=
                    new AllianceManager.LeaveAllianceDelegate(ForceDonationExpire);
            }
        }

        /// <summary>
        /// Changes only objects that are active in the hierarchy, so hidden accessories and
        /// sub-parts keep their own interactable state.
        /// </summary>
        public void SetSpriteClickState(bool state)
        {
            if (this.accessory.activeInHierarchy)
            {
                this.accessory.GetComponent<Button>().interactable = state;
            }
            foreach (CharacterPartObject characterPartObject in this.parts)
            {
                if (characterPartObject.gameObject.activeInHierarchy)
                {
                    characterPartObject.GetComponent<Button>().interactable = state;
                }
                if (characterPartObject.subPart.activeInHierarchy)
                {
                    characterPartObject.subPart.GetComponent<Button>().interactable = state;
                }
            }
        }

        /// <summary>
        /// Turns off part buttons while the pointer is held so their click handlers do not fire at
        /// the same time as the hold. HoldTimer is started as a coroutine on this object, so
        /// disabling the object stops it.
        /// </summary>
        public override void OnPointerDown()
        {
            this.SetSpriteClickState(false);
            this.showingStatsPanel = true;
            base.StartCoroutine(this.HoldTimer());
        }

        public override void OnPointerUp()
        {
            this.SetSpriteClickState(true);
        }

        /// <summary>
        /// A drag turns clicks back on and closes any stats panel that a hold has opened, so
        /// dragging a character never leaves the panel up.
        /// </summary>
        public override void OnPointerBeginDrag()
        {
            this.SetSpriteClickState(true);
            this.CloseStatsPanel();
        }

        /// <summary>
        /// Rarities with no case of their own, Common among them, fall through to the "common"
        /// preset. Every key used here has to be present in colorPresets.
        /// </summary>
        public override void UpdateBarTextColorBasedOnRarity()
        {
            Text uiBarText = this.barText.GetComponent<Text>();
            switch (this.Character.CharacterDesign.Rarity)
            {
                default:
                    uiBarText.color = Singleton<SharedManager>.Instance.colorPresets["common"];
                    break;
                case Rarity.Elite:
                    uiBarText.color = Singleton<SharedManager>.Instance.colorPresets["elite"];
                    break;
                case Rarity.Epic:
                    uiBarText.color = Singleton<SharedManager>.Instance.colorPresets["epic"];
                    break;
                case Rarity.Hero:
                    uiBarText.color = Singleton<SharedManager>.Instance.colorPresets["hero"];
                    break;
                case Rarity.Unique:
                    uiBarText.color = Singleton<SharedManager>.Instance.colorPresets["unique"];
                    break;
                case Rarity.Legendary:
                    uiBarText.color = Singleton<SharedManager>.Instance.colorPresets["legendary"];
                    break;
                case Rarity.Special:
                    uiBarText.color = Singleton<SharedManager>.Instance.colorPresets["special"];
                    break;
            }
        }

        public override void UpdateUI()
        {
            this.UpdateBarTextColorBasedOnRarity();
            // In battle the bar always shows and shows health. Example: Hp 1250 becomes 12.5 and
            // uses the "##.0" format, giving "12.5"; Hp 5 becomes 0.05, which is below 0.1, so
            // "0.00#" gives "0.05".
            if (this.InBattle)
            {
                this.SetBarState(true);
                double shownHp = this.Hp / 100d;
                this.barText.GetComponent<Text>().text = string.Format((shownHp < 0.1d) ? "{0:0.00#}" : "{0:##.0}", shownHp);
                // Fill is current Hp divided by MaxHp, both as doubles, so the bar empties in
                // proportion to health lost.
                this.bar.GetComponent<Image>().fillAmount = (float)(this.Hp / this.Character.MaxHp);
            }
            else
            {
                // The bar shows only when sortType falls between LevelXp and SCI in the enum's
                // declared order, so reordering SortType changes which readouts have a visible
                // bar.
                this.SetBarState(this.sortType >= SortType.LevelXp && this.sortType <= SortType.SCI);

                string text = string.Empty;

                switch (this.sortType)
                {
                    // The default case covers LevelXp and every sort type without a case of its
                    // own. It writes the text directly, so text stays empty and the localized
                    // write below is skipped.
                    default:
                        this.barText.GetComponent<Text>().text = SingletonManager<LocalizationManager>.Instance.GetLocalizedText("LV") +
                            ":" + this.Character.Level;

                        float xpRequiredForLevel = SingletonManager<CharacterManager>.Instance.GetXPRequired(Character.Level, Character.CharacterDesign.Rarity);
                        float xpDifference = SingletonManager<CharacterManager>.Instance.GetXPRequired(Character.Level + 1, Character.CharacterDesign.Rarity) - xpRequiredForLevel;
                        // Fill is the progress within the current level. Example: if level L needs
                        // 100 XP, level L+1 needs 300, and Xp is 200, the fill is (200 - 100) /
                        // 200 = 0.5.
                        this.bar.GetComponent<Image>().fillAmount = (Character.Xp - xpRequiredForLevel) / xpDifference;
                        break;
                    // The stat cases set only the text, so the bar keeps whatever fill an earlier
                    // readout left.
                    case SortType.HP:
                        text = this.Character.currentStats.HP.ToString();
                        break;
                    case SortType.ATK:
                        text = this.Character.currentStats.ATK.ToString();
                        break;
                    case SortType.RPR:
                        text = this.Character.currentStats.RPR.ToString();
                        break;
                    case SortType.ABL:
                        text = this.Character.currentStats.ABL.ToString();
                        break;
                    case SortType.STA:
                        text = this.Character.currentStats.STA.ToString();
                        break;
                    case SortType.PLT:
                        text = this.Character.currentStats.PLT.ToString();
                        break;
                    case SortType.SCI:
                        text = this.Character.currentStats.SCI.ToString();
                        break;
                    case SortType.ENG:
                        text = this.Character.currentStats.ENG.ToString();
                        break;
                    case SortType.WPN:
                        text = this.Character.currentStats.WPN.ToString();
                        break;
                }
                if (text != string.Empty)
                {
                    // The stat value's string is passed through localization as a key, so a number
                    // with no entry goes to the lookup as it is.
                    this.barText.GetComponent<Text>().text = SingletonManager<LocalizationManager>.Instance.GetLocalizedText(text);
                }
            }
            // Runs in both modes, so an unavailable character always ends up with the merge look
            // after a UI refresh.
            this.SetMergeState(!this.Character.IsAvailable);
        }

        /// <summary>
        /// Only head and legs get a looping animation here. The body is left static.
        /// </summary>
        public override void CompleteInitializeAnimation()
        {
            this.parts[0].AnimatePartForever();
            this.parts[2].AnimatePartForever();
        }

        /// <summary>
        /// SetBarColor keeps the bar's current alpha, so a bar that is hidden stays hidden while
        /// its colour is reset. Each part is marked inactive, and the container is resized last
        /// because the new sprites may change the parts' sizes.
        /// </summary>
        public override void ResetToDefault()
        {
            this.SetBarColor(barColor);
            for (int i = 0; i < this.parts.Length; i++)
            {
                Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                    this.parts[i].GetComponent<Image>(), this.parts[i].PSCharacterPart.StandardSprite);
                Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                    this.parts[i].border.GetComponent<Image>(), this.parts[i].PSCharacterPart.StandardBorderSprite);
                this.parts[i].active = false;
            }
            this.ResizeGameObject();
        }

        /// <summary>
        /// The container's width is the widest part and its height is the sum of the part heights.
        /// Example: parts of 30x20, 40x25 and 30x15 give a container of 40x60.
        /// </summary>
        public override void ResizeGameObject()
        {
            float newWidth = 0f;
            float newHeight = 0f;
            for (int i = 0; i < this.parts.Length; i++)
            {
                if (this.parts[i].gameObject.GetComponent<RectTransform>().rect.width > newWidth)
                {
                    newWidth = this.parts[i].gameObject.GetComponent<RectTransform>().rect.width;
                }
                newHeight += this.parts[i].gameObject.GetComponent<RectTransform>().rect.height;
            }
            this.container.GetComponent<RectTransform>().sizeDelta = new Vector2(newWidth, newHeight);
        }

        /// <summary>
        /// Wanders until the wander flag is cleared elsewhere. Each leg picks a target x in the
        /// current room, tweens there at constant speed, and waits a random pause before the next
        /// leg.
        /// </summary>
        public override IEnumerator BeginWanderCoroutine()
        {
            wander = true;
            // Rounding to a whole number happens before the division. Example: WalkingSpeed 1
            // gives 100000 / 5000 = 20 units per second, and any part of the speed below 0.00001
            // is lost.
            float speed = (float)Math.Round(Character.CharacterDesign.WalkingSpeed * 100000d) / 5000f;
            SwitchFacing(flipped);
            float maxX = 85f;
            float minX = 20f;
            float centerX = 0;
            float intervalTimer = 0f;
            float time = 0f;
            while (wander)
            {
                // A new leg starts only once the previous move and pause have used up
                // intervalTimer, and only while the character is in a room.
                if (intervalTimer <= 0f && CurrentRoom != null)
                {
                    GameObject room = CurrentRoom.gameObject;
                    parts[2].active = true;

                    float X = 0f;
                    // The target is measured from the room's left edge: the room's local x, minus
                    // half its width, plus a random offset, minus this rect's centre x. Flipped
                    // draws the offset from centerX to maxX; otherwise the range call uses minX
                    // and centerX, so the two facings aim at different stretches of the room.
                    if (flipped)
                    {
                        X = room.transform.localPosition.x - (room.GetComponent<RectTransform>().rect.width / 2)
                             + UnityEngine.Random.Range(centerX, maxX) - base.GetComponent<RectTransform>().rect.center.x;
                    }
                    else
                    {
                        X = room.transform.localPosition.x - (room.GetComponent<RectTransform>().rect.width / 2)
                             + UnityEngine.Random.Range(minX, centerX) - base.GetComponent<RectTransform>().rect.center.x;
                    }
                    SwitchFacing(!flipped);

                    // Duration is distance over speed. Example: 40 units at speed 20 takes 2
                    // seconds.
                    time = Mathf.Abs(transform.localPosition.x - X) / speed;
                    Tween.Value(transform.localPosition.x,
                    X,
                    delegate (float value)
                    {
                        // The tween keeps running after wandering stops, so this check keeps it
                        // from moving the figure once wander is false.
                        if (wander)
                        {
                            transform.localPosition = new Vector3(value, transform.localPosition.y, transform.localPosition.z);
                        }
                    },
                    time,
                    0,
                    Tween.EaseLinear,
                    Tween.LoopType.None,
                    null,
                    delegate ()
                    {
                        SetLegsToIdle();
                    });

                    // The next leg starts after the move time plus a random 3 to 6 second pause.
                    // Example: a 2 second move means the next target is picked 5 to 8 seconds
                    // later.
                    intervalTimer = time + UnityEngine.Random.Range(3f, 6f);
                }

                yield return null;

                // The timer is reduced after the yield, so it counts the time of frames that have
                // already passed.
                intervalTimer -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Only the legs and their border are mirrored. The absolute x scale is multiplied by
        /// scale, so the sign of scale alone sets the facing. The accessory side is 1 for a
        /// negative scale and -1 otherwise.
        /// </summary>
        public override void SwitchFacing(float scale)
        {
            Vector3 scaleV3 = new Vector3(Mathf.Abs(parts[2].gameObject.transform.localScale.x) * scale, parts[2].gameObject.transform.localScale.y, 1);
            parts[2].gameObject.transform.localScale = scaleV3;
            parts[2].border.transform.localScale = scaleV3;
            float side = (scale < 0f) ? 1f : -1f;
            accessory.GetComponent<CharacterAccessoryAnimator>().SetSide(side);
        }

        /// <summary>
        /// true gives white borders and false gives black, and this affects the main borders only,
        /// not the sub-borders.
        /// </summary>
        public override void SetBorderState(bool state)
        {
            for (int i = 0; i < this.parts.Length; i++)
            {
                this.parts[i].border.GetComponent<Image>().color = ((!state) ? Color.black : Color.white);
            }
        }

        /// <summary>
        /// Only the alpha changes, so the bar keeps its colour while hidden and SetBarColor can
        /// still recolour it.
        /// </summary>
        public override void SetBarState(bool state)
        {
            if (state)
            {
                Color color = bar.GetComponent<Image>().color;
                color.a = 1f;
                bar.GetComponent<Image>().color = color;
            }
            else
            {
                Color color = bar.GetComponent<Image>().color;
                color.a = 0f;
                bar.GetComponent<Image>().color = color;
            }
        }

        public override void SetBarFrameState(bool state)
        {
            if (state)
            {
                Color color = barFrame.GetComponent<Image>().color;
                color.a = 1f;
                barFrame.GetComponent<Image>().color = color;
            }
            else
            {
                Color color = barFrame.GetComponent<Image>().color;
                color.a = 0f;
                barFrame.GetComponent<Image>().color = color;
            }
        }

        /// <summary>
        /// Copies the bar's current alpha into the new colour, so a colour change never makes a
        /// hidden bar visible.
        /// </summary>
        public override void SetBarColor(Color color)
        {
            color.a = this.bar.GetComponent<Image>().color.a;
            this.bar.GetComponent<Image>().color = color;
        }

        public void FadeBlackToWhite(float borderFadeTime, float partFadeTime)
        {
            StartCoroutine(FadeBlackToWhiteCoroutine(borderFadeTime, partFadeTime));
        }

        /// <summary>
        /// Starts fades on each part, each active sub-part and sub-border, and each border, and
        /// paints every border black. The borders then brighten from black to white, turn black
        /// again, and the parts fade in over partFadeTime.
        /// </summary>
        public IEnumerator FadeBlackToWhiteCoroutine(float borderFadeTime, float partFadeTime)
        {
            for (int i = 0; i < parts.Length; ++i)
            {
                StartCoroutine(Singleton<SharedManager>.Instance.FadeImageCoroutine(
                                this.parts[i].gameObject, 0f, 0f, false, 0f));
                if (parts[i].subPart.activeSelf)
                {
                    StartCoroutine(Singleton<SharedManager>.Instance.FadeImageCoroutine(
                                this.parts[i].subPart, 0f, 0f, false, 0f));
                }
                StartCoroutine(Singleton<SharedManager>.Instance.FadeImageCoroutine(
                                this.parts[i].border, 1, 0f, false, 0, true));
                if (parts[i].subBorder.activeSelf)
                {
                    StartCoroutine(Singleton<SharedManager>.Instance.FadeImageCoroutine(
                                this.parts[i].subBorder, 1f, 0f, false, 0, true));
                }
                parts[i].border.GetComponent<Image>().color = Color.black;
            }

            float colorValue = 0f;

            Color colorBlack = Color.black;
            Color colorWhite = Color.white;
            // We're using blue since it's last in RGB anyway.
            float inc = colorWhite.b / borderFadeTime;
            while (colorValue < Color.white.b)
            {
                yield return null;

                colorValue += inc * Time.deltaTime;

                // Setting r, g and b to the same value keeps the border grey while it brightens.
                // Alpha stays at Color.black's value of 1.
                colorBlack.r = colorValue;
                colorBlack.g = colorValue;
                colorBlack.b = colorValue;

                for (int i = 0; i < parts.Length; ++i)
                {
                    parts[i].border.GetComponent<Image>().color = colorBlack;
                }
            }

            // Once the borders reach white they go straight back to black. Only then do the parts
            // and active sub-parts start fading in over partFadeTime.
            for (int i = 0; i < parts.Length; ++i)
            {
                parts[i].border.GetComponent<Image>().color = Color.black;

                StartCoroutine(Singleton<SharedManager>.Instance.FadeImageCoroutine(
                                this.parts[i].gameObject, 1f, partFadeTime, true, 0f, true));
                if (parts[i].subPart.activeSelf)
                {
                    StartCoroutine(Singleton<SharedManager>.Instance.FadeImageCoroutine(
                                this.parts[i].subPart, 1f, partFadeTime, true, 0f, true));
                }
            }
        }

        /// <summary>
        /// The tinting flag stops a second TintAnimation from starting while one is running.
        /// Stopping clears the flag, which makes that coroutine end at its next check and restore
        /// colours itself. It also stops the colour tween, restores group colours, and sets every
        /// border and part alpha back to 1 at once.
        /// </summary>
        public override void TintToWhite(bool start)
        {
            if (start)
            {
                if (!tinting)
                {
                    tinting = true;
                    StartCoroutine(TintAnimation(1f, Color.white));
                }
            }
            else
            {
                tinting = false;
                StopCoroutine("TintAnimation");
                Tween.Stop(
                    this.gameObject.transform.GetInstanceID(), Tween.TweenType.ImageColor);

                ApplyGroupColor();

                for (int i = 0; i < parts.Length; i++)
                {
                    Color borderColor = parts[i].border.GetComponent<Image>().color;
                    borderColor.a = 1f;
                    parts[i].border.GetComponent<Image>().color = borderColor;

                    Color partColor = parts[i].GetComponent<Image>().color;
                    partColor.a = 1f;
                    parts[i].GetComponent<Image>().color = partColor;
                }
            }
        }

        /// <summary>
        /// The original colour is read from the leg border at the start. Each cycle tweens every
        /// border to newColor while the legs fade out, then back to the original colour while the
        /// legs fade in, with each half lasting interval seconds.
        /// </summary>
        public override IEnumerator TintAnimation(float interval, Color newColor)
        {
            var oriColor = this.parts[2].border.GetComponent<Image>().color;
            while (tinting)
            {
                if (tinting)
                {
                    this.BorderColorTo(newColor, interval);
                    StartCoroutine(Singleton<SharedManager>.Instance.FadePanelCoroutine(
                        parts[2].gameObject, 0f, interval, false, 0f));
                    yield return new WaitForSeconds(interval);
                }

                if (tinting)
                {
                    this.BorderColorTo(oriColor, interval);
                    StartCoroutine(Singleton<SharedManager>.Instance.FadePanelCoroutine(
                        parts[2].gameObject, 1f, interval, false, 0f));
                    yield return new WaitForSeconds(interval);
                }
            }

            // After the loop ends, the colour tween is stopped before ApplyGroupColor so the tween
            // cannot overwrite the restored colours, and the legs are faded back in.
            Tween.Stop(
                this.gameObject.transform.GetInstanceID(), Tween.TweenType.ImageColor);
            ApplyGroupColor();
            StartCoroutine(Singleton<SharedManager>.Instance.FadePanelCoroutine(
                parts[2].gameObject, 1f, interval, false, 0f));
        }

        /// <summary>
        /// A null ease curve falls back to linear. Tweens run on each main border only; sub-borders
        /// are not tinted.
        /// </summary>
        public override void BorderColorTo(Color color, float time, AnimationCurve easeType = null)
        {
            for (int i = 0; i < this.parts.Length; i++)
            {
                Tween.Color(this.parts[i].border.GetComponent<Image>(),
                    color, time, 0,
                    easeType ?? Tween.EaseLinear,
                    Tween.LoopType.None);
            }
        }

        /// <summary>
        /// Each part's border and sub-border get the colour its borderColor selects. A value not
        /// listed here leaves both colours unchanged. DarkGreen is given as 0–255 channels divided
        /// by 255.
        /// </summary>
        public override void ApplyGroupColor()
        {
            foreach (CharacterPartObject characterPartObject in this.parts)
            {
                Image imagePart = characterPartObject.border.GetComponent<Image>();
                Image subImagePart = characterPartObject.subBorder.GetComponent<Image>();
                if (characterPartObject.borderColor == CharacterPartBorderColor.None)
                {
                    imagePart.color = Color.black;
                    subImagePart.color = Color.black;
                }
                else if (characterPartObject.borderColor == CharacterPartBorderColor.Green)
                {
                    imagePart.color = Color.green;
                    subImagePart.color = Color.green;
                }
                else if (characterPartObject.borderColor == CharacterPartBorderColor.Red)
                {
                    imagePart.color = Color.red;
                    subImagePart.color = Color.red;
                }
                else if (characterPartObject.borderColor == CharacterPartBorderColor.Yellow)
                {
                    imagePart.color = Color.yellow;
                    subImagePart.color = Color.yellow;
                }
                else if (characterPartObject.borderColor == CharacterPartBorderColor.DarkGreen)
                {
                    imagePart.color = new Color(134f / 255f, 193f / 255f, 111f / 255f);
                    subImagePart.color = new Color(134f / 255f, 193f / 255f, 111f / 255f);
                }
                else if (characterPartObject.borderColor == CharacterPartBorderColor.DarkGrey)
                {
                    imagePart.color = new Color(0.0549019612f, 0.0549019612f, 0.0549019612f, 1f);
                    subImagePart.color = new Color(0.0549019612f, 0.0549019612f, 0.0549019612f, 1f);
                }
            }
            // A character that is no longer alive has its head and body hidden again, so restoring
            // border colours never brings back parts that were removed at death.
            if (!this.IsAlive)
            {
                int head = 0;
                int body = 1;
                this.parts[body].active = false;
                this.parts[body].SetState(false);
                this.parts[head].active = false;
                this.parts[head].SetState(false);
            }
        }

        /// <summary>
        /// Runs while the level-up sign is active in the hierarchy. The bar colour moves from
        /// barColor to yellow over one second, then alternates between yellow and the "purple"
        /// preset each second.
        /// </summary>
        public override IEnumerator AnimateLevelUpReady()
        {
            float interval = 1f;
            float timer = 0f;

            var barSprite = this.bar.GetComponent<Image>();
            barSprite.color = barColor;
            var targetColor = Color.yellow;

            // Repeat / Loop
            Color currentColorValue = barColor;
            // Each channel's speed per second is (target minus current) / interval. Example: red
            // going from 0 to 1 over 1 second adds about 0.0167 per frame at 60 fps.
            float rInc = (targetColor.r - currentColorValue.r) / interval;
            float gInc = (targetColor.g - currentColorValue.g) / interval;
            float bInc = (targetColor.b - currentColorValue.b) / interval;
            while (this.levelUpIcon.activeInHierarchy)
            {
                yield return null;

                currentColorValue.r += (rInc * Time.deltaTime);
                currentColorValue.g += (gInc * Time.deltaTime);
                currentColorValue.b += (bInc * Time.deltaTime);

                barSprite.color = currentColorValue;

                timer += Time.deltaTime;
                // At each one-second mark the colour snaps to the target so that frame-time
                // rounding does not build up, then the next target and speeds are worked out from
                // that exact colour.
                if (timer >= interval)
                {
                    timer = 0f;

                    currentColorValue = targetColor;
                    barSprite.color = currentColorValue;

                    targetColor = targetColor == Color.yellow ? Singleton<SharedManager>.Instance.colorPresets["purple"] : Color.yellow;
                    rInc = (targetColor.r - currentColorValue.r) / interval;
                    gInc = (targetColor.g - currentColorValue.g) / interval;
                    bInc = (targetColor.b - currentColorValue.b) / interval;
                }
            }
        }

        /// <summary>
        /// Order matters here. The room is told first, input on the figure is turned off,
        /// animations and tinting are stopped, and group colours are restored before parts are
        /// hidden. The ship is notified and IsAlive is cleared only after that.
        /// </summary>
        public override void CharacterDie()
        {
            if (this.delegateRoomEntity != null)
            {
                this.delegateRoomEntity.CharacterDeath(this);
            }
            this.GetComponent<CanvasGroup>().blocksRaycasts = false;
            this.GetComponent<CanvasGroup>().interactable = false;
            this.superPowerIcon.SetActive(false);
            int head = 0;
            int body = 1;
            int leg = 2;
            this.StopAllPartAnimations();
            tinting = false;
            StopCoroutine("TintAnimation");
            Tween.Stop(
                    this.gameObject.transform.GetInstanceID(), Tween.TweenType.ImageColor);
            ApplyGroupColor();

            // Explosion objects and the sound are skipped only in BattleScene while the battle
            // manager is frame skipping. Parts are still hidden either way.
            bool fullFxAnimation = !(SceneManager.GetActiveScene().name == "BattleScene" && SingletonManager<BattleManager>.Instance.frameSkipping);
            PSAnimation animation = SingletonManager<AnimationManager>.Instance.GetAnimationByKey("CrewDeath");
            // An available character loses its body and head, each with an explosion where it
            // stood. Otherwise only the legs get the explosion. The legs are marked inactive
            // afterwards in both cases.
            if (this.Character.IsAvailable)
            {
                this.parts[body].active = false;
                this.parts[body].SetState(false);
                if (fullFxAnimation)
                {
                    GameObject bodyExplodeAnimation = SingletonManager<AnimationManager>.Instance.CreateAnimationObject(
                        animation, "AnimationObject", this.parts[body].gameObject.transform.position, base.transform, false, true, null);
                    bodyExplodeAnimation.name = "BodyExplodeAnimation";
                }
                this.parts[head].active = false;
                this.parts[head].SetState(false);
                if (fullFxAnimation)
                {
                    GameObject headExplodeAnimation = SingletonManager<AnimationManager>.Instance.CreateAnimationObject(
                        animation, "AnimationObject", this.parts[head].gameObject.transform.position, base.transform, false, true, null);
                    headExplodeAnimation.name = "HeadExplodeAnimation";
                }
            }
            else
            {
                this.parts[leg].active = false;
                this.parts[leg].SetState(false);
                if (fullFxAnimation)
                {
                    GameObject legExplodeAnimation = SingletonManager<AnimationManager>.Instance.CreateAnimationObject(
                        animation, "AnimationObject", this.parts[leg].gameObject.transform.position, base.transform, false, true, null);
                    legExplodeAnimation.name = "LegExplodeAnimation";
                }
            }
            if (this.shipEntity != null)
            {
                this.shipEntity.CharacterDie(this);
            }
            this.IsAlive = false;
            this.parts[leg].active = false;
            this.barFrame.SetActive(false);
            // Clearing the path stops any movement that was planned for the dead figure.
            this.path = null;
            if (fullFxAnimation)
            {
                SingletonManager<SoundManager>.Instance.PlaySound("CharacterExplosion.wav", this.gameObject.transform.position, 1f);
            }
        }

        /// <summary>
        /// Rebinds each UI part to the character's own part data, with the same index and count
        /// check as CharacterUpdate, and restores the standard sprites. It then hides sub-parts,
        /// the accessory and the pet, if there is one, so all gear views are undone.
        /// </summary>
        public override void RemoveGears()
        {
            for (int i = 0; i < this.parts.Length; i++)
            {
                if (this.parts[i] != null && i < this.Character.parts.Count)
                {
                    parts[i].PSCharacterPart = this.Character.parts[i];
                    Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                        this.parts[i].gameObject, this.parts[i].PSCharacterPart.StandardSprite);
                    Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                        this.parts[i].border, this.parts[i].PSCharacterPart.StandardBorderSprite);
                    this.parts[i].subPart.SetActive(false);
                    this.parts[i].subBorder.SetActive(false);
                }
            }
            this.accessory.SetActive(false);
            if (this.pet != null)
            {
                this.pet.SetActive(false);
            }
        }

        /// <summary>
        /// Each equipment slot draws on a fixed part. Weapons go on part 1. A null weapon design
        /// brings back the standard body view, while the other slots read itemDesign directly.
        /// </summary>
        public override void WearView(ItemDesign itemDesign, ItemSubType subType)
        {
            if (subType == ItemSubType.EquipmentWeapon)
            {
                if (itemDesign != null)
                {
                    parts[1].WearView(itemDesign.ImageSprite, subType, true);
                }
                else
                {
                    parts[1].ShowStandard();
                }
            }
            else if (subType == ItemSubType.EquipmentHead)
            {
                // A head item with a character part is drawn as an overlay on the head's sub-part
                // and sub-border, so the base head stays underneath. Otherwise the item's plain
                // image goes through WearView.
                if (itemDesign.CharacterPartId != 0)
                {
                    parts[0].subPart.SetActive(true);
                    parts[0].subBorder.SetActive(true);
                    Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                        this.parts[0].subPart.GetComponent<Image>(), itemDesign.CharacterPart.StandardSprite);
                    Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                        this.parts[0].subBorder.GetComponent<Image>(), itemDesign.CharacterPart.StandardBorderSprite);
                    parts[0].subBorder.GetComponent<CanvasGroup>().alpha = 1f;
                }
                else
                {
                    parts[0].WearView(itemDesign.ImageSprite, subType, true);
                }
            }
            else if (subType == ItemSubType.EquipmentBody)
            {
                // A body or leg item with a character part replaces the part's binding and its
                // sprites. RemoveGears rebinds the part to restore it.
                if (itemDesign.CharacterPartId != 0)
                {
                    this.parts[1].PSCharacterPart = itemDesign.CharacterPart;
                    Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                        this.parts[1].GetComponent<Image>(), itemDesign.CharacterPart.StandardSprite);
                    Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                        this.parts[1].border.GetComponent<Image>(), itemDesign.CharacterPart.StandardBorderSprite);
                }
                else
                {
                    parts[1].WearView(itemDesign.ImageSprite, subType, true);
                }
            }
            else if (subType == ItemSubType.EquipmentLeg)
            {
                if (itemDesign.CharacterPartId != 0)
                {
                    this.parts[2].PSCharacterPart = itemDesign.CharacterPart;
                    Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                        this.parts[2].GetComponent<Image>(), itemDesign.CharacterPart.StandardSprite);
                    Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                        this.parts[2].border.GetComponent<Image>(), itemDesign.CharacterPart.StandardBorderSprite);
                }
                else
                {
                    parts[2].WearView(itemDesign.ImageSprite, subType, true);
                }
            }
            else if (subType == ItemSubType.EquipmentAccessory)
            {
                if (this.accessory != null)
                {
                    Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                        this.accessory, itemDesign.ImageSprite);
                    this.accessory.SetActive(true);
                    // An animation is attached and played only when AnimationId is positive.
                    if (itemDesign.AnimationId > 0)
                    {
                        AnimationObject animation = SingletonManager<AnimationManager>.Instance.AddAnimationToObject(
                            this.accessory, SingletonManager<AnimationManager>.Instance.GetAnimationByID(itemDesign.AnimationId), true);
                        animation.PlayAnimation(true);
                    }
                }
            }
            else if (subType == ItemSubType.EquipmentPet)
            {
                // The pet object is loaded from the "PetUIEntity" resource the first time it is
                // needed and reused after that. It is pivoted and anchored at bottom centre and
                // placed at (-12.5, -5) from that anchor.
                if (pet == null)
                {
                    pet = Instantiate(Resources.Load("PetUIEntity"), petContainer.transform) as GameObject;
                    pet.transform.localScale = Vector3.one;
                    pet.transform.localPosition = Vector3.zero;
                    petEntity = pet.GetComponent<PetUIEntity>();

                    var rectTransform = pet.GetComponent<RectTransform>();
                    rectTransform.pivot = new Vector2(0.5f, 0.0f);
                    rectTransform.anchorMin = new Vector2(0.5f, 0.0f);
                    rectTransform.anchorMax = new Vector2(0.5f, 0.0f);
                    rectTransform.anchoredPosition3D = new Vector3(-12.5f, -5, 0);
                }

                Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                    this.pet, itemDesign.ImageSprite);
                pet.SetActive(true);
                if (itemDesign.AnimationId > 0)
                {
                    AnimationObject animation = SingletonManager<AnimationManager>.Instance.AddAnimationToObject(
                        this.pet, SingletonManager<AnimationManager>.Instance.GetAnimationByID(itemDesign.AnimationId), true);
                    animation.PlayAnimation(true);
                }
            }
        }

        /// <summary>
        /// Sets the icon sprite and shows the countdown text that NotificationTimer fills in.
        /// </summary>
        public override void SetNotificationIcon(SpriteDesign donateSprite)
        {
            Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                this.notificationIcon.GetComponent<Image>(), donateSprite, false);
            this.notificationText.SetActive(true);
        }

        /// <summary>
        /// Remaining time is recalculated from endDate on every fixed update rather than counted
        /// down, so frame gaps do not make the timer drift. The int cast truncates, so 59.9 seconds
        /// shows as 59. If endDate has already passed, the text is set once and endAction runs
        /// without any wait.
        /// </summary>
        public override IEnumerator NotificationTimer(DateTime endDate, Action endAction = null)
        {
            double timeRemaining = (endDate - Singleton<SharedManager>.Instance.CurrentTime()).TotalSeconds;
            var text = this.notificationText.GetComponent<Text>();

            text.text = Singleton<SharedManager>.Instance.ConvertTimeToString((int)timeRemaining, TimeFormat.Suffix, true);
            while (timeRemaining > 0)
            {
                yield return Wait.ForFixedUpdate;
                timeRemaining = (endDate - Singleton<SharedManager>.Instance.CurrentTime()).TotalSeconds;
                text.text = Singleton<SharedManager>.Instance.ConvertTimeToString((int)timeRemaining, TimeFormat.Suffix, true);
            }

            if (endAction != null)
            {
                endAction();
            }
        }

        /// <summary>
        /// Resource panels are refreshed after the base removal, so the totals shown already leave
        /// out the removed crew member.
        /// </summary>
        public override void RemoveDonatedCrew(bool destroy, RoomEntity teleportTarget = null)
        {
            base.RemoveDonatedCrew(destroy, teleportTarget);
            TempSingleton<MainSceneUIManager>.Instance.UpdateAllResourcePanels(true);
        }

        /// <summary>
        /// Picks one bubble in this order: an egg icon for an unavailable character, the gym
        /// animation for a character in training, and otherwise a fatigue icon.
        /// </summary>
        public override void ShowBubbleAnimation()
        {
            if (!this.Character.IsAvailable)
            {
                if (this.bubbleIcon.GetComponent<AnimationObject>() != null)
                {
                    this.bubbleIcon.GetComponent<AnimationObject>().StopAnimation();
                }
                this.bubbleFrame.SetActive(true);
                Singleton<SharedManager>.Instance.SetImageWithUnitySprite(
                    this.bubbleIcon.GetComponent<Image>(), SingletonManager<SpriteManager>.Instance.GetSpriteByKey("CharacterEmojiEGG"), false);
            }
            else if (this.Character.TrainingDesignId != 0)
            {
                this.bubbleFrame.SetActive(true);
                PSAnimation animationByKey = SingletonManager<AnimationManager>.Instance.GetAnimationByKey("GymStrengthAnimation");
                SingletonManager<AnimationManager>.Instance.AddAnimationToObject(this.bubbleIcon, animationByKey, false);
                this.bubbleIcon.GetComponent<AnimationObject>().PlayAnimation(true);
            }
            else
            {
                // Fatigue goes down by one for each full hour since TrainingEndDate and is clamped
                // to 0–100. Example: Fatigue 50 after 12.7 hours gives 50 - 12 = 38.
                int fatigue = Mathf.Clamp(this.Character.Fatigue - (int)(Singleton<SharedManager>.Instance.CurrentTime() - this.Character.TrainingEndDate).TotalHours, 0, 100);
                this.bubbleFrame.SetActive(fatigue > 0);
                // The icon step is fatigue divided by ten, rounded up, with two digits. Example:
                // 38 gives step 4 and the key "Character_fatigue_emoji_04", and 100 gives "…_10".
                // At 0 the bubble is hidden, but the "00" sprite is still loaded.
                int fatigueStep = Mathf.CeilToInt(fatigue / 10f);
                string spriteName = (fatigueStep >= 10) ? fatigueStep.ToString() : ("0" + fatigueStep.ToString());
                SpriteDesign spriteByKey = SingletonManager<SpriteManager>.Instance.GetSpriteByKey("Character_fatigue_emoji_" + spriteName);
                Singleton<SharedManager>.Instance.SetImageWithUnitySprite(this.bubbleIcon, spriteByKey, false);
            }
        }
    }
}
