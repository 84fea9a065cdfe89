/*
 * Turns values into bytes on a wrapped Stream, with no framing beyond what each call writes. Every
 * integer write wider than a byte funnels into Write(ulong, numBytes), which is where the
 * Endiannes setting is applied. Floats and doubles take BitConverter's bytes instead and reverse
 * them in LittleEndian mode.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Evvazo.Serial.Portable.BinaryParser
{
    /// <summary>
    /// Writes fields in the byte order DeSerializationStream reads them: in BigEndian mode the first
    /// byte of a number is its lowest.
    /// </summary>
    public class SerializationStream : ISerializationStream
    {
        /// <summary>
        /// The wrapped stream; no code here flushes or disposes it.
        /// </summary>
        readonly Stream innerStream;

        public SerializationStream(Stream innerStream)
        {
            this.innerStream = innerStream;
            // A new stream starts in BigEndian mode; set Endiannes before writing to change it.
            Endiannes = Endiannes.BigEndian;
        }

        public Endiannes Endiannes { get; set; }

        public void Write(string field, byte val)
        {
            innerStream.WriteByte(val);
        }

        public void Write(string field, byte[] val)
        {
            Write(field, val, 0, val.Length);
        }

        public void Write(string field, byte[] val, int offset, int numBytes)
        {
            innerStream.Write(val, offset, numBytes);
        }

        public void Write(string field, ushort val)
        {
            Write(field, val, 2);
        }

        public void Write(string field, short val)
        {
            Write(field, val, 2);
        }

        public void Write(string field, uint val)
        {
            Write(field, val, 4);
        }

        public void Write(string field, uint val, int numBytes)
        {
            Write(field, (ulong) val, numBytes);
        }

        public void Write(string field, int val)
        {
            Write(field, val, 4);
        }

        /// <summary>
        /// The cast to ulong sign-extends a negative int, so -2 in 2 bytes writes FE FF in
        /// BigEndian mode.
        /// </summary>
        public void Write(string field, int val, int numBytes)
        {
            Write(field, (ulong) val, numBytes);
        }

        public void Write(string field, ulong val)
        {
            Write(field, val, 8);
        }

        public void Write(string field, ulong val, int numBytes)
        {
            for (int i = 0; i < numBytes; i++)
            {
                // For example, 0x1234 in 2 bytes gives 34 12 in BigEndian mode and 12 34 in
                // LittleEndian mode; bits above numBytes*8 are dropped, so 0x10000 in 2 bytes
                // gives 00 00.
                int from = Endiannes == Endiannes.BigEndian ? i : numBytes - 1 - i;
                innerStream.WriteByte((byte) (val >> (from * 8)));
            }
        }

        public void Write(string field, float val)
        {
            var bytes = BitConverter.GetBytes(val);
            // BigEndian mode writes BitConverter's bytes in the machine's order, unchanged;
            // LittleEndian mode reverses them.
            if (Endiannes == Endiannes.LittleEndian)
            {
                Array.Reverse(bytes);
            }
            Write(field, bytes);
        }

        public void Write(string field, double val)
        {
            var bytes = BitConverter.GetBytes(val);
            if (Endiannes == Endiannes.LittleEndian)
            {
                Array.Reverse(bytes);
            }
            Write(field, bytes);
        }

        public void Write(string field, Enum val)
        {
            // The width comes from the underlying type, so an enum declared over byte takes one
            // byte and a default int enum takes four.
            Write(field, val, Marshal.SizeOf(Enum.GetUnderlyingType(val.GetType())));
        }

        public void Write(string field, Enum val, int numBytes)
        {
            Write(field, (ulong) Convert.ToInt64(val), numBytes);
        }

        public void Write(string field, string val, Encoding encoding)
        {
            Write(field, encoding.GetBytes(val));
        }

        public void Write(string field, string val, Encoding encoding, int lengthBytes)
        {
            var bytes = encoding.GetBytes(val);
            // The prefix counts encoded bytes, not characters: in UTF-8, "é" gets a prefix of 2.
            Write("StrLength", (ulong) bytes.Length, lengthBytes);
            Write(field, bytes);
        }

        /// <summary>
        /// Writes a value as ReadValueType reads it; a null (a nullable left empty) writes nothing.
        /// </summary>
        public void Write(string field, Type type, object val)
        {
            switch (val)
            {
                case null: break;
                case Enum e: Write(field, e); break;
                case byte b: Write(field, b); break;
                // The bit pattern is kept, so sbyte -1 writes FF.
                case sbyte sb: Write(field, (byte) sb); break;
                // A char goes out as its two-byte UTF-16 code unit.
                case char c: Write(field, (ushort) c); break;
                case ushort us: Write(field, us); break;
                case short s: Write(field, s); break;
                case uint ui: Write(field, ui); break;
                case int i: Write(field, i); break;
                case ulong ul: Write(field, ul); break;
                case long l: Write(field, (ulong) l); break;
                case float f: Write(field, f); break;
                case double d: Write(field, d); break;
                // Sixteen bytes in Guid.ToByteArray's layout, not affected by the Endiannes
                // setting.
                case Guid g: Write(field, g.ToByteArray()); break;
                // Only the ticks are written, as eight bytes; the DateTime's Kind is not.
                case DateTime dt: Write(field, (ulong) dt.Ticks); break;
                // Any other type, such as bool or decimal, throws.
                default: throw new ArgumentException(string.Format("Type {0} not supported", type.Name));
            }
        }

        public void WriteObject<T>(string field, T val) where T : ISerializable
        {
            // The object writes itself through this same stream, so it shares the Endiannes
            // setting.
            val.Serialize(this);
        }
    }
}
