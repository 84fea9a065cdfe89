// Stand-in for Mono.Android's Android.Graphics (Color, Canvas, Paint, Path, RectF) and
// Android.Graphics.Drawables. Nothing is drawn on this device: drawables and canvases keep what they show.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;

        Color(int argb) => _argb = argb;

        public Color(int r, int g, int b, int a)
            : this((a << 24) | (r << 16) | (g << 8) | b)
        {
        }

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public int A => (_argb >> 24) & 0xFF;

        public int R => (_argb >> 16) & 0xFF;

        public int G => (_argb >> 8) & 0xFF;

        public int B => _argb & 0xFF;

        public static implicit operator int(Color color) => color._argb;

        /// <summary>#RRGGBB or #AARRGGBB; anything else throws, as on Android.</summary>
        public static Color ParseColor(string colorString)
        {
            // Only the hex forms are accepted here, so colour names such as "red", which Android's
            // parseColor also accepts, throw in this stub.
            if (colorString == null || colorString.Length is not (7 or 9) || colorString[0] != '#'
                || !uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
            {
                throw new Java.Lang.IllegalArgumentException("Unknown color");
            }
            return new Color(unchecked((int)(colorString.Length == 7 ? value | 0xFF000000 : value)));
        }

        public override string ToString() => $"#{_argb:X8}";
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; }

        public float Top { get; }

        public float Right { get; }

        public float Bottom { get; }
    }

    public class Path : Java.Lang.Object
    {
        public enum Direction
        {
            Cw = 0,
            Ccw = 1,
        }

        public void Reset()
        {
        }

        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir)
        {
        }

        public void Close()
        {
        }
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
    }

    public class Canvas : Java.Lang.Object
    {
        /// <summary>What was drawn, one line per shape: kind, size and colour.</summary>
        public List<string> Drawn { get; } = new List<string>();

        public void DrawCircle(float cx, float cy, float radius, Paint paint) => Drawn.Add($"circle r={radius:0} {paint.Color}");

        /// <summary>
        /// A fixed 1 comes back whatever has been saved before, unlike Android, which returns the
        /// save count.
        /// </summary>
        public int Save() => 1;

        /// <summary>
        /// Nothing is clipped in this stub and the call always returns true; Android returns false
        /// when the clip becomes empty.
        /// </summary>
        public bool ClipPath(Path path) => true;

        public void Restore()
        {
        }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable: the resource it shows (if any) and its level.</summary>
    public class Drawable : Java.Lang.Object
    {
        protected Drawable()
        {
        }

        internal Drawable(int resourceId) => ResourceId = resourceId;

        public int ResourceId { get; }

        public int Level { get; set; }

        public void InvalidateSelf()
        {
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) => Color = color;

        public Color Color { get; }
    }

    public class GradientDrawable : Drawable
    {
        public int Color { get; private set; }

        public void SetColor(int argb) => Color = argb;

        public void SetStroke(int width, Color color)
        {
        }
    }

    public class LevelListDrawable : Drawable
    {
        readonly List<(int Low, int High, Drawable Drawable)> _levels = new List<(int, int, Drawable)>();

        public void AddLevel(int low, int high, Drawable drawable) => _levels.Add((low, high, drawable));

        /// <summary>The drawable for the current level.</summary>
        public Drawable Current => _levels.Find(l => Level >= l.Low && Level <= l.High).Drawable;
    }
}
