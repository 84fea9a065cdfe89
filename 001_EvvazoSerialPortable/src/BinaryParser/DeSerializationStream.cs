/*
 * Reads primitive values, strings, GUIDs, enums and nested objects one after another from a
 * wrapped stream, and each read advances the stream position. Integer readers build values byte by
 * byte, with shift positions set by the Endiannes setting, which can be changed between reads;
 * float and double go through BitConverter. ReadValueType picks a reader for a runtime Type from a
 * static table, and unwraps enums to their underlying type first. Running out of bytes throws
 * IndexOutOfRangeException, while the Nullable readers return null when too few bytes remain. Most
 * numeric readers log the field label and value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Evvazo.Serial.Portable.BinaryParser
{
    public class DeSerializationStream : IDeSerializationStream, Splat.IEnableLogger
    {
        #region Fields
        /// <summary>
        /// Read position lives only in this stream, so instances sharing one stream also share its
        /// position.
        /// </summary>
        readonly Stream innerStream;
        Endiannes endiannes;
        /// <summary>
        /// Scratch slot used by Peek to remember where to seek back to.
        /// </summary>
        long currentPosition;
        /// <summary>
        /// Keyed by exact Type, so a type not listed here, such as string or bool, makes
        /// ReadValueType throw.
        /// </summary>
        static readonly Dictionary<Type, Func<DeSerializationStream, string, object>> parsers;
        readonly Splat.IFullLogger _logger;
        #endregion

        static DeSerializationStream()
        {
            parsers = new Dictionary<Type, Func<DeSerializationStream, string, object>>();
            parsers[typeof(char)] =   (stream, field) => stream.ReadChar(field);
            parsers[typeof(byte)] =   (stream, field) => stream.ReadByte(field);
            parsers[typeof(byte?)] =  (stream, field) => stream.ReadNullableByte(field);
            parsers[typeof(sbyte)] =  (stream, field) => stream.ReadSByte(field);
            parsers[typeof(ushort)] =  (stream, field) => stream.ReadUInt16(field);
            parsers[typeof(ushort?)] =  (stream, field) => stream.ReadNullableUInt16(field);
            parsers[typeof(short)] =  (stream, field) => stream.ReadInt16(field);
            parsers[typeof(uint)] =  (stream, field) => stream.ReadUInt32(field);
            parsers[typeof(int)] =  (stream, field) => stream.ReadInt32(field);
            parsers[typeof(ulong)] =  (stream, field) => stream.ReadUInt64(field);
            parsers[typeof(ulong?)] =  (stream, field) => stream.ReadNullableUInt64(field);
            parsers[typeof(long)] =  (stream, field) => stream.ReadInt64(field);
            parsers[typeof(float)] =  (stream, field) => stream.ReadSingle(field);
            parsers[typeof(double)] =  (stream, field) => stream.ReadDouble(field);
            parsers[typeof(Guid)] =  (stream, field) => stream.ReadGuid(field);
            // The value is read as an Int64 tick count and passed to the DateTime(long)
            // constructor, which gives Kind Unspecified.
            parsers[typeof(DateTime)] =  (stream, field) => new DateTime(stream.ReadInt64(field));
        }
        
        public DeSerializationStream(Stream innerStream)
        {
            this.innerStream = innerStream;
            endiannes = Endiannes.BigEndian;
            // Splat's NullLogger discards everything, so the Debug calls produce no output unless
            // this is replaced.
            _logger = new Splat.WrappingFullLogger(new Splat.NullLogger());
        }

        public DeSerializationStream(byte[] data)
        {
            // A MemoryStream is seekable, so Peek, BytesLeft and the Nullable readers work with
            // this constructor.
            innerStream = new MemoryStream(data);
            endiannes = Endiannes.BigEndian;
            _logger = new Splat.WrappingFullLogger(new Splat.NullLogger());
        }

        #region Methods
        /// <summary>
        /// A change affects only later reads; bytes already consumed are not reinterpreted.
        /// </summary>
        public Endiannes Endiannes { get => endiannes; set => endiannes = value; }

        public byte ReadByte(string field)
        {
            var value = ReadByte();
            _logger.Debug(string.Format("{0} : 0x{1:X2}", field, value));
            return value;
        }

        /// <summary>
        /// Returns null only when the stream has no bytes left, and it does not log. Length and
        /// Position must be supported by the inner stream.
        /// </summary>
        public byte? ReadNullableByte(string field)
        {
            if (innerStream.Length - innerStream.Position < 1)
            {
                return null;
            }
            return ReadByte();
        }
        
        public sbyte ReadSByte(string field)
        {
            // Unchecked reinterpretation, for example 0xFF becomes -1.
            return (sbyte) ReadByte(field);
        }

        public char ReadChar(string field)
        {
            return (char) ReadUInt16(field);
        }

        /// <summary>
        /// Requires a seekable stream. At the end of the stream it throws from ReadByte, and the
        /// position is left where it was.
        /// </summary>
        public byte Peek()
        {
            if (!innerStream.CanSeek)
                throw new InvalidOperationException("Unable to seek in stream");

            currentPosition = innerStream.Position;
            var next = ReadByte();
            innerStream.Position = currentPosition;
            return next;
        }

        byte ReadByte()
        {
            var value = innerStream.ReadByte();
            // Stream.ReadByte returns -1 at the end of the stream.
            if (value < 0) throw new IndexOutOfRangeException("End of stream reached, unable to deserialize");
            return (byte) value;
        }

        /// <summary>
        /// In the default BigEndian setting, from starts at 0, so the first byte gets shift 0.
        /// Bytes 0x12 0x34 give 0x3412 (13330). In LittleEndian, from starts at 1, so the same
        /// bytes give 0x1234 (4660).
        /// </summary>
        public ushort ReadUInt16(string field)
        {
            int from = endiannes == Endiannes.BigEndian ? 0 : 1;
            int step = endiannes == Endiannes.BigEndian ? 1 : -1;
            ushort value = 0;
            while (from >= 0 && from <= 1)
            {
                var next = ReadByte();
                value += (ushort) (next << (from * 8));
                from += step;
            }

            _logger.Debug(string.Format("{0} : {1}", field, value));
            return value;
        }

        /// <summary>
        /// Null means fewer than two bytes remain; the content is not examined.
        /// </summary>
        public ushort? ReadNullableUInt16(string field)
        {
            if (innerStream.Length - innerStream.Position < 2)
            {
                return null;
            }
            return ReadUInt16(field);
        }
        
        public short ReadInt16(string field)
        {
            int from = endiannes == Endiannes.BigEndian ? 0 : 1;
            int step = endiannes == Endiannes.BigEndian ? 1 : -1;
            short value = 0;
            while (from >= 0 && from <= 1)
            {
                var next = ReadByte();
                // The (short) cast wraps in the default unchecked context. With the default
                // setting, bytes 0xFF 0xFF give 255 + (short)0xFF00 = 255 - 256 = -1.
                value += (short) (next << (from * 8));
                from += step;
            }

            _logger.Debug(string.Format("{0} : {1}", field, value));
            return value;
        }
        
        public uint ReadUInt32(string field)
        {
            int from = endiannes == Endiannes.BigEndian ? 0 : 3;
            int step = endiannes == Endiannes.BigEndian ? 1 : -1;
            uint value = 0;
            while (from >= 0 && from <= 3)
            {
                var next = ReadByte();
                // The cast binds to next before the shift, so the top byte's shift of 24 stays
                // unsigned.
                value += (uint) next << (from * 8);
                from += step;
            }

            _logger.Debug(string.Format("{0} : {1}", field, value));
            return value;
        }

        public int ReadInt32(string field)
        {
            int from = endiannes == Endiannes.BigEndian ? 0 : 3;
            int step = endiannes == Endiannes.BigEndian ? 1 : -1;
            int value = 0;
            while (from >= 0 && from <= 3)
            {
                var next = ReadByte();
                // A high byte of 0x80 or more shifted by 24 sets the sign bit, which yields
                // negative results as expected.
                value += next << (from * 8);
                from += step;
            }

            _logger.Debug(string.Format("{0} : {1}", field, value));
            return value;
        }

        public ulong ReadUInt64(string field)
        {
            return ReadUInt64(field, 8);
        }
        
        public ulong? ReadNullableUInt64(string field)
        {
            if (innerStream.Length - innerStream.Position < 8)
            {
                return null;
            }
            return ReadUInt64(field);
        }

        /// <summary>
        /// Reads numBytes bytes with the same shift scheme as the fixed-width readers. With
        /// numBytes 3 and bytes 01 02 03, the default setting gives 0x030201 (197121) and
        /// LittleEndian gives 0x010203 (66051).
        /// </summary>
        public ulong ReadUInt64(string field, int numBytes)
        {
            int from = endiannes == Endiannes.BigEndian ? 0 : numBytes - 1;
            int step = endiannes == Endiannes.BigEndian ? 1 : -1;
            ulong value = 0;
            while (from >= 0 && from < numBytes)
            {
                var next = ReadByte();
                value += (ulong) next << (from * 8);
                from += step;
            }

            _logger.Debug(string.Format("{0} : {1}", field, value));
            return value;
        }

        public long ReadInt64(string field)
        {
            return ReadInt64(field, 8);
        }

        /// <summary>
        /// No sign extension happens when numBytes is below 8. For example, four bytes FF FF FF FF
        /// give 4294967295, not -1.
        /// </summary>
        public long ReadInt64(string field, int numBytes)
        {
            int from = endiannes == Endiannes.BigEndian ? 0 : numBytes - 1;
            int step = endiannes == Endiannes.BigEndian ? 1 : -1;
            long value = 0;
            while (from >= 0 && from < numBytes)
            {
                var next = ReadByte();
                value += (long) next << (from * 8);
                from += step;
            }

            _logger.Debug(string.Format("{0} : {1}", field, value));
            return value;
        }

        public float ReadSingle(string field)
        {
            var floatBytes = Read(field, 4);
            // Read returns a fresh array, so reversing it in place affects nothing else.
            // BitConverter then interprets the bytes in the platform's byte order.
            if (endiannes == Endiannes.LittleEndian)
            {
                Array.Reverse(floatBytes);
            }
            var value = BitConverter.ToSingle(floatBytes, 0);
            _logger.Debug(string.Format("{0} : {1}", field, value));
            return value;
        }

        public double ReadDouble(string field)
        {
            var doubleBytes = Read(field, 8);
            if (endiannes == Endiannes.LittleEndian)
            {
                Array.Reverse(doubleBytes);
            }

            var value = BitConverter.ToDouble(doubleBytes, 0);
            _logger.Debug(string.Format("{0} : {1}", field, value));
            return value;
        }

        /// <summary>
        /// The full length is consumed even if the encoding produces fewer characters, and it is
        /// not logged.
        /// </summary>
        public string ReadString(string field, Encoding encoding, int length)
        {
            byte[] buffer = Read(field, length);
            return encoding.GetString(buffer, 0, buffer.Length);
        }

        public string ReadVarString(string field, Encoding encoding, int numLengthBytes)
        {
            // The prefix is logged under the fixed label "StrLength", not under field.
            var length = ReadUInt64("StrLength", numLengthBytes);
            // For non-seekable streams the limit is int.MaxValue, which keeps the later int cast
            // in range.
            long available = innerStream.CanSeek
                ? Math.Max(0L, innerStream.Length - innerStream.Position)
                : int.MaxValue;
            // Rejecting an oversized length here avoids allocating a buffer that could never be
            // filled.
            if (length > (ulong) available)
                throw new IndexOutOfRangeException("End of stream reached, unable to deserialize");
            byte[] buffer = Read(field, (int) length);
            return encoding.GetString(buffer, 0, buffer.Length);
        }

        public string ReadStringToEnd(string field, Encoding encoding)
        {
            // BytesLeft needs a seekable stream. An empty remainder gives an empty string.
            var buffer = Read(field, BytesLeft);
            return encoding.GetString(buffer, 0, buffer.Length);
        }
        
        public T ReadObject<T>(string field) where T : IDeSerializable, new()
        {
            T structure = new T();
            // The new instance pulls its own fields from this same stream, so nested reads
            // continue at the current position. The field argument is not used.
            structure.DeSerialize(this);
            return structure;
        }

        public T ReadEnum<T>(string field) where T : struct
        {
            var underlyingType = Enum.GetUnderlyingType(typeof(T));
            // Marshal.SizeOf gives the byte width of the underlying type, for example 4 for int
            // and 1 for byte.
            int numBytes = Marshal.SizeOf(underlyingType);
            return ReadEnum<T>(field, numBytes);
        }
        
        public T ReadEnum<T>(string field, int numBytes) where T : struct
        {    
            // Read through ReadInt64, so a narrow enum value is never sign-extended before
            // Enum.ToObject.
            var value = ReadInt64(field, numBytes);
            return (T) Enum.ToObject(typeof(T), value);
        }

        /// <summary>
        /// Endiannes is not applied; the 16 bytes go straight to the Guid(byte[]) constructor.
        /// </summary>
        public Guid ReadGuid(string field)
        {
            return new Guid(Read(field, 16));
        }

        public byte[] Read(string field, int length)
        {
            byte[] data = new byte[length];
            int offset = 0;
            // Stream.Read may return fewer bytes than asked, so the loop keeps reading until the
            // array is full. A zero return means the end of the stream. A length of 0 returns an
            // empty array without reading.
            while (offset < data.Length)
            {
                int read = innerStream.Read(data, offset, data.Length - offset);
                if (read <= 0) throw new IndexOutOfRangeException("End of stream reached, unable to deserialize");
                offset += read;
            }
            return data;
        }

        public object ReadValueType(Type type, string field)
        {
            object value;
            if (type.GetTypeInfo().IsEnum)
            {
                // Recurses on the underlying type with the label suffixed "Value", so "Status" is
                // logged as "StatusValue". This path uses the table's fixed-width readers, not the
                // numBytes form used by ReadEnum.
                value = Enum.ToObject(type, ReadValueType(Enum.GetUnderlyingType(type), string.Format("{0}Value", field)));
            }
            else if (parsers.ContainsKey(type))
            {
                value = parsers[type](this, field);
            }
            else
            {
                throw new ArgumentException(string.Format("Type {0} not supported", type.Name));
            }

            return value;
        }

        /// <summary>
        /// Casts the remaining long count to int, and needs Length and Position support.
        /// </summary>
        public int BytesLeft => (int) (innerStream.Length - innerStream.Position);

        public string ReadZeroTerminatedString(string field, Encoding encoding)
        {
            var bytes = new List<byte>();
            byte next = 0x00;
            // The zero terminator is consumed but not included. If no zero byte arrives before the
            // end, ReadByte throws.
            while ((next = ReadByte()) != 0)
            {
                bytes.Add(next);
            }
            var str = encoding.GetString(bytes.ToArray(), 0, bytes.Count);
            
            _logger.Debug(string.Format("{0} : {1}", field, str));
            return str;
        }
        #endregion
    } 
}
