// Stand-in for the Unity engine's camera, canvas, renderers, materials, sprites and audio. Nothing is
// drawn or heard: they keep the state the scripts set, and the camera projects points.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>
        /// The camera on the active object tagged "MainCamera".
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Engine.cameras)
                {
                    if (camera.gameObject.CompareTag("MainCamera") && camera.isActiveAndEnabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        /// <summary>
        /// A perspective projection through the camera's transform, its vertical field of view and
        /// the screen's aspect; z is the distance in front of the camera.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) * local.z;
            float halfWidth = halfHeight * Screen.width / Screen.height;
            return new Vector3(0.5f + local.x / halfWidth / 2, 0.5f + local.y / halfHeight / 2, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }
    }

    public class Canvas : Behaviour
    {
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The screen point relative to the rectangle's centre on screen.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - rect.ScreenCenter;
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam.WorldToScreenPoint(worldPoint);
        }
    }

    public class Material
    {
        public int renderQueue = 2000;
        public Color color = Color.white;
        public string name;

        public Material(string name = "Default")
        {
            this.name = name;
        }

        public Material(Material source)
        {
            renderQueue = source.renderQueue;
            color = source.color;
            name = source.name;
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class Renderer : Behaviour
    {
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
        public float length;

        public AudioClip(string name, float length = 1)
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>
    /// Plays nothing, but keeps its playhead: after Play (or its delay) time runs with real time
    /// times pitch until the clip's end, or
    /// round again when it loops.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public float time;
        public bool loop;
        public bool isPlaying { get; private set; }
        float delay;

        public void Play()
        {
            PlayDelayed(0);
        }

        public void PlayDelayed(float delay)
        {
            this.delay = delay;
            time = 0;
            isPlaying = true;
        }

        internal void Advance(float dt)
        {
            if (!isPlaying || !gameObject.activeInHierarchy)
            {
                return;
            }
            if (delay > 0)
            {
                delay -= dt;
                return;
            }
            time += dt * pitch;
            if (clip == null || time >= clip.length)
            {
                time = 0;
                isPlaying = loop;
            }
        }
    }
}
