// Stand-in for Unity's engine (UnityEngine): maths, time, input, audio, 2D physics and renderer data,
// written from what src/ calls. There is no screen or sound device here: these are plain data, and a
// sound played prints its clip's name.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 left => new Vector3(-1f, 0f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);

        private float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        // Equal within a hundred-thousandth, as in Unity.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y, z);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 way = target - current;
            float distance = way.magnitude;
            if (distance <= maxDistanceDelta || distance == 0f) return target;
            return current + way * (maxDistanceDelta / distance);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black => new Color(0f, 0f, 0f, 1f);
    }

    public static class Mathf
    {
        /// <summary>
        /// Math.Clamp throws when min is above max, unlike Unity's Mathf.Clamp, which returns a
        /// value without throwing.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
    }

    public static class Random
    {
        private static readonly System.Random Source = new System.Random();

        /// <summary>Both ends included.</summary>
        public static float Range(float min, float max) => min + (float)Source.NextDouble() * (max - min);
        /// <summary>The upper end excluded.</summary>
        public static int Range(int min, int max) => Source.Next(min, max);
    }

    public static class Time
    {
        /// <summary>The frame's length times timeScale, set by Host.Step.</summary>
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        internal static KeyCode[] keysDown = new KeyCode[0];

        /// <summary>What was typed in this frame; backspace is '\b'.</summary>
        public static string inputString { get; internal set; } = "";
        public static bool GetKeyDown(KeyCode key) => Array.IndexOf(keysDown, key) >= 0;
    }

    public static class Application
    {
        /// <summary>Tells the host to stop.</summary>
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// The context argument is ignored here; Unity uses it to link the message to that object.
        /// </summary>
        public static void LogWarning(object message, Object context) => Console.WriteLine(message);
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            if (!AudioListener.pause) Console.WriteLine($"sound: {clip.name}");
        }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// Nothing here moves a body by its linearVelocity, unlike Unity's physics, which does so
        /// on each step.
        /// </summary>
        public Vector2 linearVelocity;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
        public Vector2 offset;

        internal virtual Vector2 halfSize => Vector2.zero;
        private Vector2 center => transform.position + (Vector3)offset;

        internal bool Overlaps(Collider2D other) =>
            MathF.Abs(center.x - other.center.x) < halfSize.x + other.halfSize.x &&
            MathF.Abs(center.y - other.center.y) < halfSize.y + other.halfSize.y;

        public Vector2 ClosestPoint(Vector2 position) => new Vector2(
            Math.Clamp(position.x, center.x - halfSize.x, center.x + halfSize.x),
            Math.Clamp(position.y, center.y - halfSize.y, center.y + halfSize.y));
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 halfSize => new Vector2(size.x / 2f, size.y / 2f);
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public enum TextAnchor { MiddleCenter }

    public sealed class Coroutine { }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public sealed class MinAttribute : Attribute
    {
        public MinAttribute(float min) { }
    }

    public sealed class TextAreaAttribute : Attribute { }
}
