// Stand-in for Unity's UI components (UnityEngine.UI) and the UI Extensions particle renderer (UnityEngine.UI.Extensions): what they hold, not how they draw.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        /// <summary>
        /// This stub defines only Simple and Sliced, unlike Unity, whose Image.Type also has Tiled
        /// and Filled.
        /// </summary>
        public enum Type
        {
            Simple,
            Sliced
        }

        float fill = 1f;

        public Sprite sprite { get; set; }

        public Type type { get; set; }

        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp(value, 0f, 1f);
        }

        public void SetNativeSize()
        {
            RectTransform area = GetComponent<RectTransform>();
            if (sprite && area)
            {
                area.sizeDelta = sprite.rect.size;
            }
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Button : Behaviour
    {
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI.Extensions
{
    public class UIParticleSystem : MonoBehaviour
    {
        public Sprite particleSprite;
    }
}
