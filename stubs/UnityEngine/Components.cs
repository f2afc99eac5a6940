// Stand-in for the Unity engine: the built-in components the scripts hold (Camera, Canvas, CanvasGroup, Animator,
// AudioSource, ParticleSystem, Collider2D) and RectTransformUtility. Nothing is drawn or heard: they keep their state.
namespace UnityEngine
{
    /// <summary>An orthographic camera over the fixed screen (10 world units high).</summary>
    public sealed class Camera : Behaviour
    {
        private const float c_halfHeight = 5f;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.Hierarchy(true))
                {
                    Camera c = go.CompareTag("MainCamera") ? go.GetComponent<Camera>() : null;
                    if (c != null && c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public RenderTexture targetTexture { get; set; }

        public void Render()
        {
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = Screen.height / 2f / c_halfHeight;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) / unit, c.y + (p.y - Screen.height / 2f) / unit, c.z + p.z);
        }

        internal Vector3 WorldToScreenPoint(Vector3 w)
        {
            float unit = Screen.height / 2f / c_halfHeight;
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) * unit + Screen.width / 2f, (w.y - c.y) * unit + Screen.height / 2f, 0f);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        private float m_alpha = 1f;

        /// <summary>Kept within 0..1, as Unity does.</summary>
        public float alpha
        {
            get { return m_alpha; }
            set { m_alpha = Mathf.Clamp01(value); }
        }

        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>There are no animation clips: parameters change nothing.</summary>
    public sealed class Animator : Behaviour
    {
        public void SetTrigger(string name)
        {
        }

        public void SetFloat(string name, float value)
        {
        }

        public void StopPlayback()
        {
        }
    }

    /// <summary>There is no audio device: Play is silent.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;

        public void Play()
        {
        }
    }

    public sealed class ParticleSystem : Component
    {
        private float m_startSize = 1f;

        public struct MinMaxCurve
        {
            public float constant;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }

        /// <summary>Like Unity's, a struct whose setters write through to the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            public MinMaxCurve startSize
            {
                get { return m_system.m_startSize; }
                set { m_system.m_startSize = value.constant; }
            }
        }

        public MainModule main => new MainModule(this);

        /// <summary>Nothing is drawn: emitting and playing change nothing.</summary>
        public void Emit(int count)
        {
        }

        public void Play(bool withChildren = true)
        {
        }

        public void Stop()
        {
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public static class RectTransformUtility
    {
        /// <summary>The typed pointer has no coordinates: a screen point is inside a rect when the object the
        /// pointer is on lies inside it (the point given is Input.mousePosition in every caller).</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return Input.s_pointerTarget != null && rect != null && Input.s_pointerTarget.transform.IsChildOf(rect);
        }
    }
}
