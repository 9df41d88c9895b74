// Stand-in for the game engine, not the engine: the camera, 2D physics as axis-aligned boxes, and
// the renderers, sound and UI as plain values. Sounds print their clip's name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;

        /// <summary>
        /// Unity's main is the first enabled camera tagged MainCamera; this takes the first Camera
        /// on any active object, tag unchecked.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();

        // The screen is measured in world units from the camera's centre.
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + new Vector3(position.x, position.y, 0);

        internal void Look()
        {
            Vector2 view = new Vector2(orthographicSize * aspect, orthographicSize);
            foreach (SpriteRenderer sprite in FindObjectsOfType<SpriteRenderer>())
            {
                bool seen = Physics2D.Overlap(transform.position, view, sprite.transform.position, sprite.size * 0.5f);
                if (seen && !sprite.visible)
                {
                    Host.SendMessage(sprite.gameObject, "OnBecameVisible", null);
                }
                sprite.visible = seen;
            }
        }
    }

    // An axis-aligned box of its size, centred on its object.
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        /// <summary>
        /// Unity's Collider2D has no size of its own; here every collider is a box of this size,
        /// unscaled and unrotated.
        /// </summary>
        public Vector2 size = new Vector2(1, 1);
    }

    public class Collision2D
    {
        public Collider2D collider;
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Collider2D collider;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default" };
        int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        // A name gets the next free layer the first time it is named.
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a name with no layer; here any new name is registered.
            if (!names.Contains(layerName))
            {
                names.Add(layerName);
            }
            return names.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Sum(n => 1 << NameToLayer(n));
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static bool Overlap(Vector2 a, Vector2 aHalf, Vector2 b, Vector2 bHalf)
        {
            return MathF.Abs(a.x - b.x) <= aHalf.x + bHalf.x && MathF.Abs(a.y - b.y) <= aHalf.y + bHalf.y;
        }

        static Collider2D[] Live() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();

        // The nearest hit; a ray that starts inside a box hits at its start, one along its edge misses.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            direction = direction * (1f / direction.magnitude);
            RaycastHit2D nearest = new RaycastHit2D();
            float nearestDistance = distance;
            foreach (Collider2D collider in Live().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Vector2 centre = collider.transform.position;
                float enter = 0;
                float exit = float.MaxValue;
                for (int axis = 0; axis < 2; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y;
                    float d = axis == 0 ? direction.x : direction.y;
                    float min = (axis == 0 ? centre.x - collider.size.x / 2 : centre.y - collider.size.y / 2);
                    float max = (axis == 0 ? centre.x + collider.size.x / 2 : centre.y + collider.size.y / 2);
                    if (d == 0)
                    {
                        exit = o > min && o < max ? exit : -1;
                        continue;
                    }
                    enter = MathF.Max(enter, MathF.Min((min - o) / d, (max - o) / d));
                    exit = MathF.Min(exit, MathF.Max((min - o) / d, (max - o) / d));
                }
                if (enter <= exit && enter <= nearestDistance)
                {
                    nearestDistance = enter;
                    nearest = new RaycastHit2D { collider = collider, point = origin + direction * enter };
                }
            }
            return nearest;
        }

        // One physics step's contacts between overlapping boxes.
        internal static void Contacts()
        {
            Collider2D[] colliders = Live();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    if (!a || !b || !a.enabled || !b.enabled || !Overlap(a.transform.position, a.size * 0.5f, b.transform.position, b.size * 0.5f))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    // Solid pairs get only OnCollisionStay2D, with no Enter or Exit, no pushing
                    // apart and no Rigidbody2D needed, unlike Unity's physics; triggers never get
                    // OnTriggerExit2D.
                    if (!a.isTrigger && !b.isTrigger)
                    {
                        Host.SendMessage(a.gameObject, "OnCollisionStay2D", new Collision2D { collider = b });
                        Host.SendMessage(b.gameObject, "OnCollisionStay2D", new Collision2D { collider = a });
                        continue;
                    }
                    if (!touching.Contains((a, b)))
                    {
                        Host.SendMessage(a.gameObject, "OnTriggerEnter2D", b);
                        Host.SendMessage(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    Host.SendMessage(a.gameObject, "OnTriggerStay2D", b);
                    Host.SendMessage(b.gameObject, "OnTriggerStay2D", a);
                }
            }
            touching = now;
        }
    }

    public class SpriteRenderer : Behaviour
    {
        internal bool visible;
        public bool flipX;
        public Vector2 size = new Vector2(1, 1);
    }

    public class LineRenderer : Behaviour
    {
        Vector3[] positions = new Vector3[2];
        public float startWidth;

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class ParticleSystem : Component
    {
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools;

        public void SetBool(string name, bool value) => (bools ??= new Dictionary<string, bool>())[name] = value;

        public bool GetBool(string name) => bools != null && bools.GetValueOrDefault(name);
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        /// <summary>
        /// Stays true until Pause, whatever the clip's length; Unity's turns false when the clip
        /// ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void PlayOneShot(AudioClip sound) => Console.WriteLine("sound: " + sound.name);

        public void Play()
        {
            isPlaying = true;
            PlayOneShot(clip);
        }

        public void Pause() => isPlaying = false;
    }
}

namespace UnityEngine.Experimental.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public float intensity = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// Unity's Slider clamps value between its minimum and maxValue; this field takes any
        /// value.
        /// </summary>
        public float value;
        public float maxValue = 1f;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}
