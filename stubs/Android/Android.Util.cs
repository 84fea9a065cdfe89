// Stand-in for Mono.Android's Android.Util (Log, TypedValue, DisplayMetrics) and Android.Net.Uri.
using AndroidHost.Device;

namespace Android.Util
{
    /// <summary>Logcat: lines go to the device log.</summary>
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Info(string tag, string msg) => Write("I", tag, msg);

        public static int Warn(string tag, string msg) => Write("W", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        static int Write(string priority, string tag, string msg)
        {
            DeviceScreen.Log($"{priority}/{tag}", msg);
            return msg.Length;
        }
    }

    public interface IAttributeSet : Android.Runtime.IJavaObject
    {
        string GetAttributeValue(string namespaceUri, string name);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>A 420 dpi phone screen: 2.625 pixels per dip.</summary>
        public float Density { get; } = 2.625f;

        public float ScaledDensity { get; } = 2.625f;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    public class TypedValue : Java.Lang.Object
    {
        public int ResourceId { get; set; }

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            _ => value,
        };
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _text;

        Uri(string text) => _text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _text;
    }
}
