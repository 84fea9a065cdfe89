using System;

namespace Evvazo.Serial.Portable.BinaryParser
{
    /// <summary>
    /// Marks a class whose Field properties GenericParser reads and GenericSerializer writes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ParsableClassAttribute : Attribute
    {
    }
}
