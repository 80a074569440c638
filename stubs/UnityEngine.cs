// A plain stand-in for the Unity engine's API: only the members the part modules call, plus the
// few fields the host side (the example, the tests) sets or reads to drive them. No engine runs here.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int Next_Instance_ID = 0;
        private readonly int Instance_ID = ++Next_Instance_ID;

        public int GetInstanceID()
        {
            return this.Instance_ID;
        }

        // Calls the named method on this object, private ones too, as the engine delivers OnGUI
        public void SendMessage(string methodName)
        {
            // Only this object's own method is looked up, and a missing one is silently skipped.
            // Unity's SendMessage calls the method on every script of the game object and by
            // default logs an error when none receives it.
            MethodInfo method = this.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(this, null);
            }
        }
    }

    public class Component : Object
    {
        public Transform transform { get; } = new Transform();
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform
    {
        // Host side: the sum of every rotation, in degrees
        public Vector3 Angles;

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            // Angles simply add up, so two half turns read as 360. Unity's Rotate composes
            // rotations in local space and reports Euler angles within 0 to 360.
            this.Angles = this.Angles + new Vector3(xAngle, yAngle, zAngle);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 down
        {
            get { return new Vector3(0, -1, 0); }
        }

        // Host side: sums rotations and forces
        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public override string ToString()
        {
            return "(" + x.ToString("F2") + ", " + y.ToString("F2") + ", " + z.ToString("F2") + ")";
        }
    }

    public class Rigidbody
    {
        // Host side: the sum of every force added
        public Vector3 Total_Force;

        public void AddRelativeForce(Vector3 force)
        {
            // Forces only add up here, with no physics step and no conversion from the body's
            // local axes, unlike Unity.
            this.Total_Force = this.Total_Force + force;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public void Set(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public enum WrapMode
    {
        Default,
        ClampForever
    }

    public enum AnimationBlendMode
    {
        Blend
    }

    public class AnimationState
    {
        public bool enabled;
        public float time;
        public float speed = 1.0f;
        public WrapMode wrapMode;
        public AnimationBlendMode blendMode;
    }

    public class Animation
    {
        private readonly Dictionary<string, AnimationState> Clips = new Dictionary<string, AnimationState>();

        // Host side: the model's clips by name
        public Animation(params string[] clip_names)
        {
            foreach (string name in clip_names)
            {
                this.Clips[name] = new AnimationState();
            }
        }

        public AnimationState this[string name]
        {
            get { return this.Clips.TryGetValue(name, out AnimationState state) ? state : null; }
        }

        /// <summary>
        /// Empty here, so Blend never changes a clip. In Unity it fades the named clip toward full
        /// weight.
        /// </summary>
        public void Blend(string animation)
        {
        }
    }

    public class GUIStyle
    {
    }

    public class GUISkin
    {
        public GUIStyle window = new GUIStyle();
    }

    public class GUILayoutOption
    {
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        /// <summary>
        /// Empty here. In Unity it lets the window be dragged with the mouse.
        /// </summary>
        public static void DragWindow()
        {
        }
    }

    public static class GUILayout
    {
        // Host side: the labels drawn, in order; the text typed into the text field; the caption of
        // the button clicked before the next GUI pass
        public static List<string> Labels_Drawn = new List<string>();
        public static string Typed_Text;
        public static string Clicked_Button;

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            func(id);
            return screenRect;
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            Labels_Drawn.Add(text);
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            string typed = Typed_Text;
            Typed_Text = null;
            return typed ?? text;
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            if (Clicked_Button != text)
            {
                return false;
            }
            Clicked_Button = null;
            return true;
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption MinWidth(float minWidth)
        {
            return new GUILayoutOption();
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }
    }
}
