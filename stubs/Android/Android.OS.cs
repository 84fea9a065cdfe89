// Stand-in for Mono.Android's Android.OS: Bundle, Build, Binder.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    /// <summary>Key-value extras and saved state.</summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            PutAll(other);
        }

        public ICollection<string> KeySet() => _values.Keys;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public void PutAll(Bundle other)
        {
            foreach (var pair in other._values)
            {
                _values[pair.Key] = pair.Value;
            }
        }

        internal void Put(string key, object value) => _values[key] = value;

        internal object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        T Get<T>(string key, T defaultValue) => _values.TryGetValue(key, out var value) && value is T t ? t : defaultValue;

        public void PutString(string key, string value) => Put(key, value);

        public void PutInt(string key, int value) => Put(key, value);

        public void PutBoolean(string key, bool value) => Put(key, value);

        public void PutIntArray(string key, int[] value) => Put(key, value);

        public void PutParcelable(string key, IParcelable value) => Put(key, value);

        public string GetString(string key) => Get<string>(key, null);

        public int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);

        public bool GetBoolean(string key, bool defaultValue = false) => Get(key, defaultValue);

        public double GetDouble(string key, double defaultValue = 0) => Get(key, defaultValue);

        public int[] GetIntArray(string key) => Get<int[]>(key, null);

        public Java.Lang.Object GetParcelable(string key) => Get<Java.Lang.Object>(key, null);
    }

    public interface IParcelable : IJavaObject
    {
    }

    public interface IBinder : IJavaObject
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    /// <summary>The vibration motor: each vibration is written to the device log.</summary>
    public class Vibrator : Java.Lang.Object
    {
        static readonly Vibrator Instance = new Vibrator();

        public static Vibrator FromContext(Android.Content.Context context) => Instance;

        public void Vibrate(long milliseconds) => AndroidHost.Device.DeviceScreen.Log("Vibrator", $"vibrate {milliseconds} ms");
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The device runs Android 13 (API 33).</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}
