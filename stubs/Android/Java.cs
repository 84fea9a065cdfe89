// Stand-in for the Java bindings of Mono.Android the app uses: Java.Lang (Object, Class, ICharSequence,
// String, Character, Thread, IRunnable) and Java.Util.TimeZone.
using System;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>The base of every bound Java object; here a plain managed object.</summary>
    public class Object : IDisposable, IJavaObject
    {
        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }

        public Class Class => new Class(GetType());

        public virtual void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Empty in this stub, so no JNI reference is released, unlike Mono.Android, where
        /// disposing frees the Java peer's reference.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        // Java boxes primitives as java.lang.Long etc.; here the boxed value stands in for them.
        public static implicit operator Object(long value) => new Boxed(value);

        public static implicit operator Object(int value) => new Boxed(value);

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static explicit operator long(Object value) => Convert.ToInt64(((Boxed)value).Value);

        public static explicit operator int(Object value) => Convert.ToInt32(((Boxed)value).Value);

        public static explicit operator string(Object value) => value?.ToString();

        class Boxed : Object
        {
            public Boxed(object value) => Value = value;

            public object Value { get; }

            public override string ToString() => Value.ToString();
        }
    }

    public class Class : Object
    {
        public Class(Type type) => Type = type;

        public Type Type { get; }

        /// <summary>
        /// This gives the .NET full type name, not the Java class name that java.lang.Class.getName
        /// gives in Mono.Android.
        /// </summary>
        public string Name => Type.FullName;

        public static Class FromType(Type type) => new Class(type);
    }

    public interface ICharSequence : IJavaObject
    {
        int Length();

        char CharAt(int index);
    }

    public class String : Object, ICharSequence
    {
        readonly string _value;

        public String(string value) => _value = value ?? "";

        public int Length() => _value.Length;

        public char CharAt(int index) => _value[index];

        public override string ToString() => _value;
    }

    public class IllegalArgumentException : Exception
    {
        public IllegalArgumentException(string message)
            : base(message)
        {
        }
    }

    public class SecurityException : Exception
    {
        public SecurityException(string message)
            : base(message)
        {
        }
    }

    public class IllegalStateException : Exception
    {
        public IllegalStateException(string message)
            : base(message)
        {
        }
    }

    public class IndexOutOfBoundsException : Exception
    {
        public IndexOutOfBoundsException(string message)
            : base(message)
        {
        }
    }

    public static class Character
    {
        public static string ToString(char c) => c.ToString();
    }

    /// <summary>
    /// An empty class in this stub: none of java.lang.Thread's members are here.
    /// </summary>
    public class Thread : Object
    {
    }
}

namespace Java.Util
{
    public class TimeZone : Java.Lang.Object
    {
        readonly TimeZoneInfo _zone;

        TimeZone(TimeZoneInfo zone) => _zone = zone;

        public static TimeZone Default => new TimeZone(TimeZoneInfo.Local);

        public string ID => _zone.Id;

        /// <summary>The offset from UTC in milliseconds at the given time (ms since the epoch).</summary>
        public int GetOffset(long date) =>
            (int)_zone.GetUtcOffset(DateTimeOffset.FromUnixTimeMilliseconds(date)).TotalMilliseconds;
    }
}
