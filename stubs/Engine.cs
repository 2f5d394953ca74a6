// Stand-in for the game's engine: the UnityEngine types the mod uses (Color, Color32, Mathf,
// Object, Texture, TextureWrapMode, Transform, GameObject) and its UI toolkit's UIEventListener,
// UITexture and UIInput. Nothing is drawn: the views keep their state for the text renderer.
using System;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;

        public static Color clear => new Color(0f, 0f, 0f, 0f);

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        /// <summary>
        /// Equal when every channel is within a small distance, as the engine compares colours.
        /// </summary>
        public static bool operator ==(Color lhs, Color rhs)
        {
            return Math.Abs(lhs.r - rhs.r) < 1e-5f && Math.Abs(lhs.g - rhs.g) < 1e-5f && Math.Abs(lhs.b - rhs.b) < 1e-5f && Math.Abs(lhs.a - rhs.a) < 1e-5f;
        }

        public static bool operator !=(Color lhs, Color rhs) => !(lhs == rhs);

        public override bool Equals(object other) => other is Color c && this == c;

        public override int GetHashCode() => 0;

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color32(Color c)
        {
            byte Byte(float f) => (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f);
            return new Color32(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
        }
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => Math.Min(Math.Max(value, min), max);
        public static float Clamp01(float value) => Math.Min(Math.Max(value, 0f), 1f);
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
    }

    public class Object
    {
        public bool Destroyed { get; private set; }

        public static void DestroyImmediate(Object obj)
        {
            obj.Destroyed = true;
        }
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
    }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
        public string name;
    }

    public class GameObject : Object
    {
    }

    public class Transform
    {
        public readonly GameObject gameObject = new GameObject();
    }
}

public static class ColorExtensions
{
    /// <summary>
    /// The colour as "r,g,b,a" bytes, the form StringParsers.ParseColor32 reads.
    /// </summary>
    public static string ToSDString(this UnityEngine.Color _color)
    {
        UnityEngine.Color32 c = _color;
        return $"{c.r},{c.g},{c.b},{c.a}";
    }
}

public class UIEventListener
{
    public delegate void VoidDelegate(UnityEngine.GameObject go);

    public VoidDelegate onClick;

    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<UnityEngine.GameObject, UIEventListener> listeners = new System.Runtime.CompilerServices.ConditionalWeakTable<UnityEngine.GameObject, UIEventListener>();

    public static UIEventListener Get(UnityEngine.GameObject go)
    {
        return listeners.GetValue(go, _ => new UIEventListener());
    }
}

public class UITexture
{
    public UnityEngine.Texture mainTexture;
}

public class UIInput
{
    public delegate char OnValidate(string text, int charIndex, char addedChar);

    public OnValidate onValidate;

    /// <summary>
    /// Keeps each typed character that onValidate lets through, as the toolkit's input does.
    /// </summary>
    public string Validate(string _text)
    {
        if (onValidate == null)
            return _text;
        var result = new System.Text.StringBuilder();
        foreach (char c in _text)
        {
            char kept = onValidate(result.ToString(), result.Length, c);
            if (kept != '\0')
                result.Append(kept);
        }
        return result.ToString();
    }
}
