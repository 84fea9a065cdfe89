/*
 * An attribute allowed once per property, not inherited, that holds serialization settings: a
 * required Order, an optional flag, length and type settings, two selector strings and a text
 * encoding name.
 */
using System;

namespace Evvazo.Serial.Portable.BinaryParser
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class FieldAttribute : Attribute
    {
        /// <summary>
        /// Defaults to "ASCII" unless StringEncoding is assigned.
        /// </summary>
        string _stringEncoding = "ASCII";
        
        public FieldAttribute(int order)
        {
            Order = order;
        }
        
        public int Order { get; set; }

        public bool Optional { get; set; }

        public FieldLengthType FieldLengthType { get; set; }

        public int FieldLength { get; set; }

        public Type FieldType { get; set; }
        
        public string TypeFieldSelector { get; set; }

        public string FieldLengthSelector { get; set; }

        public string StringEncoding { get => _stringEncoding; set => _stringEncoding = value; }
    }
}
