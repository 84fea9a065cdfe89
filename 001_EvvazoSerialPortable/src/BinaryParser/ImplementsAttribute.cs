using System;

namespace Evvazo.Serial.Portable.BinaryParser
{
    /// <summary>
    /// The selector value (e.g. a command) for which a TypeFieldSelector field is parsed as this class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class ImplementsAttribute : Attribute
    {
        public ImplementsAttribute(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
