// Stand-in for the Unity engine's UI: data only, nothing is drawn.
namespace UnityEngine
{
    public class RectTransform
    {
        public Vector2 sizeDelta;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color;
        public RectTransform rectTransform = new RectTransform();
        /// <summary>
        /// A plain settable field in this stub, whereas Unity computes Image.preferredHeight from
        /// the sprite.
        /// </summary>
        public float preferredHeight;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}
