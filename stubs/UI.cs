// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems) and TextMesh Pro's text: the
// graphics keep what the scripts set, and the raycaster finds the ones under the pointer.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material = new Material();

        /// <summary>
        /// Whether the point lies in this graphic's rectangle on screen.
        /// </summary>
        internal bool Contains(Vector2 point)
        {
            if (!(transform is RectTransform rect))
            {
                return false;
            }
            Vector2 offset = point - rect.ScreenCenter;
            return Mathf.Abs(offset.x) <= rect.sizeDelta.x / 2 && Mathf.Abs(offset.y) <= rect.sizeDelta.y / 2;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class GraphicRaycaster : Behaviour
    {
        /// <summary>
        /// Lists every active graphic under this object whose rectangle holds the pointer, the last
        /// drawn first.
        /// </summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                if (graphics[i].enabled && graphics[i].Contains(eventData.position))
                {
                    resultAppendList.Add(new RaycastResult { gameObject = graphics[i].gameObject });
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
    }

    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
