using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PixelStarships
{
    /// <summary>
    /// One part of a crew member (head, body or leg) with its border. It shows one of its part's
    /// sprite sets; animated, it steps between that set and the standard one every animTime.
    /// </summary>
    public class CharacterPartObject : MonoBehaviour
    {
        public PSCharacterPart PSCharacterPart;
        public float animTime = 0.5f;
        public bool active;
        public GameObject border;
        public GameObject subPart;
        public GameObject subBorder;
        public GameObject wieldItem;
        public CharacterPartBorderColor borderColor;

        private SpriteDesign shownSprite;
        private SpriteDesign shownBorderSprite;

        public void ShowStandard()
        {
            Show(PSCharacterPart.StandardSprite, PSCharacterPart.StandardBorderSprite);
            wieldItem.SetActive(false);
        }

        public void ShowWalk()
        {
            Show(PSCharacterPart.WalkSprite, PSCharacterPart.WalkBorderSprite);
        }

        public void ShowAction()
        {
            Show(PSCharacterPart.ActionSprite, PSCharacterPart.ActionBorderSprite);
        }

        /// <summary>
        /// A set the part has no sprite for shows the standard one.
        /// </summary>
        private void Show(SpriteDesign sprite, SpriteDesign borderSprite)
        {
            shownSprite = sprite ?? PSCharacterPart.StandardSprite;
            shownBorderSprite = borderSprite ?? PSCharacterPart.StandardBorderSprite;
            SetSprites(shownSprite, shownBorderSprite);
        }

        private void SetSprites(SpriteDesign sprite, SpriteDesign borderSprite)
        {
            Singleton<SharedManager>.Instance.SetImageWithUnitySprite(gameObject, sprite);
            Singleton<SharedManager>.Instance.SetImageWithUnitySprite(border, borderSprite);
        }

        public void AnimatePartForever()
        {
            StartCoroutine(AnimatePartCoroutine());
        }

        private IEnumerator AnimatePartCoroutine()
        {
            bool standardFrame = false;
            if (shownSprite == null)
            {
                ShowStandard();
            }
            while (true)
            {
                yield return new WaitForSeconds(animTime);
                standardFrame = !standardFrame;
                if (standardFrame)
                {
                    SetSprites(PSCharacterPart.StandardSprite, PSCharacterPart.StandardBorderSprite);
                }
                else
                {
                    SetSprites(shownSprite, shownBorderSprite);
                }
            }
        }

        /// <summary>
        /// Shows or hides the part together with its border.
        /// </summary>
        public void SetState(bool state)
        {
            gameObject.SetActive(state);
            border.SetActive(state);
        }

        /// <summary>
        /// Wears an item's sprite: a weapon in the hand, anything else over the part.
        /// </summary>
        public void WearView(SpriteDesign sprite, ItemSubType subType, bool resize)
        {
            GameObject target = subType == ItemSubType.EquipmentWeapon ? wieldItem : subPart;
            Singleton<SharedManager>.Instance.SetImageWithUnitySprite(target, sprite, resize);
            target.SetActive(true);
        }
    }
}
