using System;
using System.Linq;
using System.Text;

namespace SolneDor.Base
{
    // Legacy on SPX. Keep for compatibility reasons !
    public class ByteArraySerializer
    {
        public const int BYTES_PER_INT64 = 8;

        /// <summary>
        /// Serializes a GObject into a byte array.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static byte[] GObjectToByteArray(GObject obj)
        {
            if (obj == null)
                return null;
            // The buffer is sized once from SerializedSize; the writers never grow it, so a size
            // that disagrees with what is written either leaves trailing zeros or overflows.
            byte[] buffer = new byte[obj.SerializedSize];
            // Offset in byte array
            int offset = 0;
            GObjectSerialization(ref buffer, ref offset, obj);
            return buffer;
        }

        /// <summary>
        /// Serialize Object into a byte array in the format:
        /// |byte: <0><nullValue><000000><isComplex><e><xxxx><type> <length of object in byte><complex data | simple data>
        /// e = external value
        /// xxxx unused
        /// </summary>
        /// <param name="buffer">Target byte array</param>
        /// <param name="offset">Offset position in the array</param>
        /// <param name="obj">GObject, which should be serialized</param>
        private static void GObjectSerialization(ref byte[] buffer, ref int offset, GObject obj)
        {
            // One flag byte merges status and type; the reader takes the top bit as null and the
            // low seven bits as the type.
            byte flags = (byte)((byte)obj.Status | (byte)obj.Type);
            PutByte(ref buffer, ref offset, flags);

            // A null object is only its flag byte, with no length and no value.
            if (!obj.IsNull)
            {
                // Complex data has more Childs
                if (obj.IsComplex)
                {
                    // Complex objects write a 4-byte value size followed by each child,
                    // recursively and in child order.
                    PutInt4(ref buffer, ref offset, obj.SerializedValueSize);
                    foreach (GObject child in obj.GetChildren())
                    {
                        GObjectSerialization(ref buffer, ref offset, child);
                    }
                }
                else
                {
                    // Fixed-size values (BOOLEAN, INT4, INT8) have no length prefix; array and
                    // string values are prefixed with a 4-byte size.
                    switch (obj.Type)
                    {
                        case GObject.TYPE.BOOLEAN:
                            PutBoolean(ref buffer, ref offset, obj.AsBoolean);
                            break;
                        case GObject.TYPE.BOOL_ARRAY:
                            PutInt4(ref buffer, ref offset, obj.SerializedValueSize);
                            PutBoolArray(ref buffer, ref offset, obj.AsBoolArray);
                            break;
                        case GObject.TYPE.INT4:
                            PutInt4(ref buffer, ref offset, obj.AsInt4);
                            break;
                        case GObject.TYPE.INT4_ARRAY:
                            PutInt4(ref buffer, ref offset, obj.SerializedValueSize);
                            PutInt4Array(ref buffer, ref offset, obj.AsInt4Array);
                            break;
                        case GObject.TYPE.INT8:
                            PutInt8(ref buffer, ref offset, obj.AsInt8);
                            break;
                        case GObject.TYPE.INT8_ARRAY:
                            PutInt4(ref buffer, ref offset, obj.SerializedValueSize);
                            PutInt8Array(ref buffer, ref offset, obj.AsInt8Array);
                            break;
                        case GObject.TYPE.STRING:
                            PutInt4(ref buffer, ref offset, obj.SerializedValueSize);
                            PutString(ref buffer, ref offset, obj.AsString);
                            break;
                        case GObject.TYPE.BYTE_ARRAY:
                            PutInt4(ref buffer, ref offset, obj.SerializedValueSize);
                            PutByteArray(ref buffer, ref offset, obj.AsByteArray);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Puts an int64 into the given buffer byte array.
        /// </summary>
        /// <param name="buffer">the byte array</param>
        /// <param name="offset">the offsetposition inside the array</param>
        /// <param name="i">the value to put</param>
        public static void PutInt8(ref byte[] buffer, ref int offset, long i)
        {
            PutIntX(i, buffer, 8, ref offset);
        }

        public static void PutIntX(long val, byte[] buffer, int bytecount, ref int offset)
        {
            byte[] tmp = BitConverter.GetBytes(val);
            for (int i = 0; i < bytecount; i++)
            {
                // Writes big-endian: the loop reverses the low bytecount bytes of the
                // little-endian BitConverter output. Example: 0x01020304 with 4 bytes gives 01 02
                // 03 04.
                buffer[offset + i] = tmp[bytecount - (i + 1)];
            }
            offset += bytecount;
        }

        /// <summary>
        /// Puts an int32 into the given buffer byte array.
        /// </summary>
        /// <param name="buffer">The byte array</param>
        /// <param name="offset">The offset position inside the array</param>
        /// <param name="i">The value to put</param>
        public static void PutInt4(ref byte[] buffer, ref int offset, int i)
        {
            PutIntX(i, buffer, 4, ref offset);
        }

        /// <summary>
        /// Puts an string with length into the byte array.
        /// </summary>
        /// <param name="buffer">The byte array</param>
        /// <param name="offset">The offset position inside the array</param>
        /// <param name="s">The string that should be saved in the byte array</param>
        public static void PutStringWithLength(ref byte[] buffer, ref int offset, string s)
        {
            byte[] content = Encoding.UTF8.GetBytes(s);
            // Length counts UTF-8 bytes, not characters; "é" gives length 2.
            PutInt4(ref buffer, ref offset, content.Length);
            PutByteArray(ref buffer, ref offset, content);
        }

        /// <summary>
        /// Puts an byte array into the byte array.
        /// </summary>
        /// <param name="buffer">The target array</param>
        /// <param name="offset">Offset inside the target array</param>
        /// <param name="b">Bytearray wich should be added</param>
        public static void PutByteArray(ref byte[] buffer, ref int offset, byte[] b)
        {
            for (int i = 0; i < b.Length; i++)
            {
                PutByte(ref buffer, ref offset, b[i]);
            }
        }

        /// <summary>
        /// Puts an bool array into the byte array.
        /// </summary>
        /// <param name="buffer">The target array</param>
        /// <param name="offset">Offset inside the target array</param>
        /// <param name="b">Bytearray wich should be added</param>
        public static void PutBoolArray(ref byte[] buffer, ref int offset, bool[] b)
        {
            for (int i = 0; i < b.Length; i++)
            {
                PutBoolean(ref buffer, ref offset, b[i]);
            }
        }

        /// <summary>
        /// Puts an int array into the byte array.
        /// </summary>
        /// <param name="buffer">The target array</param>
        /// <param name="offset">Offset inside the target array</param>
        /// <param name="intArray">int array wich should be added</param>
        public static void PutInt4Array(ref byte[] buffer, ref int offset, int[] intArray)
        {
            for (int i = 0; i < intArray.Length; i++)
            {
                PutInt4(ref buffer, ref offset, intArray[i]);
            }
        }

        /// <summary>
        /// Puts an int64 array into the byte array.
        /// </summary>
        /// <param name="buffer">The target array</param>
        /// <param name="offset">Offset inside the target array</param>
        /// <param name="intArray">int array wich should be added</param>
        public static void PutInt8Array(ref byte[] buffer, ref int offset, long[] intArray)
        {
            for (int i = 0; i < intArray.Length; i++)
            {
                PutInt8(ref buffer, ref offset, intArray[i]);
            }
        }

        /// <summary>
        /// Puts an byte into the byte array.
        /// </summary>
        /// <param name="buffer">The target array</param>
        /// <param name="offset">Offset inside the target array</param>
        /// <param name="b">Byte wich should be added</param>
        public static void PutByte(ref byte[] buffer, ref int offset, byte b)
        {
            buffer[offset++] = b;
        }

        /// <summary>
        /// Puts an string into a byte array.
        /// </summary>
        /// <param name="buffer">Target array</param>
        /// <param name="offset">Offset inside the target array</param>
        /// <param name="s">String wich should be added</param>
        public static void PutString(ref byte[] buffer, ref int offset, string s)
        {
            // Writes no length prefix; the caller has to write it first.
            PutByteArray(ref buffer, ref offset, new UTF8Encoding().GetBytes(s));
        }

        /// <summary>
        /// Puts an boolean into the byte array.
        /// </summary>
        /// <param name="buffer">The target array</param>
        /// <param name="offset">Offset inside the target array</param>
        /// <param name="b">bool wich should be added</param>
        public static void PutBoolean(ref byte[] buffer, ref int offset, bool b)
        {
            // Booleans take one byte each, 1 for true and 0 for false.
            PutByte(ref buffer, ref offset, (byte)(b == true ? 1 : 0));
        }

        /// <summary>
        /// Deserializes a byte array into a GObject.
        /// </summary>
        /// <param name="buffer">The serialized object represented by the bytearray</param>
        /// <returns></returns>
        public static GObject ByteArrayToGObject(byte[] buffer)
        {
            // An empty buffer gives null; a null buffer throws.
            if (buffer.Length == 0)
                return null;

            // First GObject always starts at 0
            int offset = 0;

            return GObjectDeserialization(buffer, ref offset);
        }

        /// <summary>
        /// Deserializes an object from a byte array.
        /// </summary>
        /// <param name="buffer">The target array</param>
        /// <param name="offset">Offset inside the target array</param>
        /// <returns></returns>
        private static GObject GObjectDeserialization(byte[] buffer, ref int offset)
        {
            byte flags = ReadByte(buffer, ref offset);
            // Bit 7 set means null, so 0x80 and above read as a null object.
            bool isNull = ((flags >> 7) == 1);
            // The shifts happen in int, so the cast back to byte drops bit 7. Example: 0x85 gives
            // type 0x05.
            GObject.TYPE type = (GObject.TYPE)((byte)((flags << 1) >> 1));
            GObject obj = new GObject(type);

            if (isNull)
            {
                obj.Status = GObject.STATUS.NULL;
                return obj;
            }
            else if (GObject.IsSimpleType(type))
            {
                object value = null;

                switch (type)
                {
                    case GObject.TYPE.BOOLEAN:
                        value = ReadBoolean(buffer, ref offset);
                        break;
                    case GObject.TYPE.BOOL_ARRAY:
                        value = ReadBoolArray(buffer, ref offset);
                        break;
                    case GObject.TYPE.INT4:
                        value = ReadInt4(buffer, ref offset);
                        break;
                    case GObject.TYPE.INT4_ARRAY:
                        value = ReadInt4Array(buffer, ref offset);
                        break;
                    case GObject.TYPE.INT8:
                        value = ReadInt8(buffer, ref offset);
                        break;
                    case GObject.TYPE.INT8_ARRAY:
                        value = ReadInt8Array(buffer, ref offset);
                        break;
                    case GObject.TYPE.STRING:
                        value = ReadString(buffer, ref offset);
                        break;
                    case GObject.TYPE.BYTE_ARRAY:
                        value = ReadByteArray(buffer, ref offset);
                        break;
                }

                obj.SimpleValue = value;
            }
            else
            {
                int sizeOfValuePart = ReadInt4(buffer, ref offset);
                // endOffset is the position just after this object's children.
                int endOffset = sizeOfValuePart + offset;

                // Sometimes old objects (from db) have a value size longer than the presence of data.
                // Filter those to prevent exceptions
                if (endOffset > buffer.Length)
                    return null;

                // Every child has to finish exactly at endOffset; a child that runs past it ends
                // the loop without an error.
                while (offset < endOffset)
                {
                    GObject child = GObjectDeserialization(buffer, ref offset);
                    obj.AddChild(child);
                }
            }

            return obj;
        }

        /// <summary>
        /// Reads an string from an binary representation.
        /// </summary>
        /// <param name="buffer">the byte array, where the string is</param>
        /// <param name="offset">the offset inside the byte array, optionally the offset will be changed afterwards</param>
        public static string ReadString(byte[] buffer, ref int offset)
        {
            byte[] retVal = ReadByteArray(buffer, ref offset);
            return Encoding.UTF8.GetString(retVal);
        }

        /// <summary>
        /// Reads an byte array from an binary representation.
        /// </summary>
        /// <param name="buffer">the byte array, where the string is</param>
        /// <param name="offset">the offset inside the byte array, optionally the offset will be changed afterwards</param>
        public static byte[] ReadByteArray(byte[] buffer, ref int offset)
        {
            // ReadLength checks the prefix against the remaining bytes before anything is
            // allocated.
            int length = ReadLength(buffer, ref offset);

            byte[] retVal = new byte[length];
            Array.Copy(buffer, offset, retVal, 0, length);
            offset += length;

            return retVal;
        }

        /// <summary>
        /// Reads an bool array from an binary representation.
        /// </summary>
        /// <param name="buffer">the byte array, where the string is</param>
        /// <param name="offset">the offset inside the byte array, optionally the offset will be changed afterwards</param>
        public static bool[] ReadBoolArray(byte[] buffer, ref int offset)
        {
            int length = ReadLength(buffer, ref offset);

            bool[] retVal = new bool[length];
            // One byte per value; Array.Copy refuses to copy bytes into bools.
            Buffer.BlockCopy(buffer, offset, retVal, 0, length);
            offset += length;

            return retVal;
        }

        /// <summary>
        /// Reads an int array from an binary representation.
        /// </summary>
        /// <param name="buffer">the byte array, where the string is</param>
        /// <param name="offset">the offset inside the byte array, optionally the offset will be changed afterwards</param>
        public static int[] ReadInt4Array(byte[] buffer, ref int offset)
        {
            int length = ReadLength(buffer, ref offset);
            // The length is in bytes, and each value is written as by PutInt4.
            int[] intArray = new int[length / 4];
            for (int i = 0; i < intArray.Length; i++)
            {
                intArray[i] = ReadInt4(buffer, ref offset);
            }

            return intArray;
        }

        /// <summary>
        /// Reads an int64 array from an binary representation.
        /// </summary>
        /// <param name="buffer">the byte array, where the string is</param>
        /// <param name="offset">the offset inside the byte array, optionally the offset will be changed afterwards</param>
        public static long[] ReadInt8Array(byte[] buffer, ref int offset)
        {
            int length = ReadLength(buffer, ref offset);
            // The length is in bytes, and each value is written as by PutInt8.
            long[] intArray = new long[length / 8];
            for (int i = 0; i < intArray.Length; i++)
            {
                intArray[i] = ReadInt8(buffer, ref offset);
            }

            return intArray;
        }

        /// <summary>
        /// Reads a length prefix and ensures it fits into the remaining data.
        /// </summary>
        private static int ReadLength(byte[] buffer, ref int offset)
        {
            int length = ReadInt4(buffer, ref offset);
            // Rejects negative lengths and lengths past the end of the buffer, so an invalid
            // prefix fails before the copy.
            if (length < 0 || length > buffer.Length - offset)
                throw new ArgumentOutOfRangeException(nameof(buffer), "Length exceeds the available data.");
            return length;
        }

        /// <summary>
        /// Reads an int16 from an binary representation.
        /// </summary>
        /// <param name="buffer">the byte array, where the bool is</param>
        /// <param name="offset">the offset inside the byte array, optionally the offset will be changed afterwards</param>
        public static short ReadInt2(byte[] buffer, int offset)
        {
            return (short)ReadIntX(buffer, 2, ref offset);
        }

        /// <summary>
        /// Reads an int32 from an binary representation.
        /// </summary>
        /// <param name="buffer">the byte array, where the bool is</param>
        /// <param name="offset">the offset inside the byte array, optionally the offset will be changed afterwards</param>
        public static int ReadInt4(byte[] buffer, ref int offset)
        {
            return (int)ReadIntX(buffer, 4, ref offset);
        }

        /// <summary>
        /// Reads an int32 from an binary representation.
        /// </summary>
        /// <param name="buffer">the byte array, where the bool is</param>
        /// <param name="offset">the offset inside the byte array</param>
        public static int ReadInt4(byte[] buffer, int offset)
        {
            return (int)ReadIntX(buffer, 4, ref offset);
        }

        public static long ReadIntX(byte[] buffer, int bytecount, int offset)
        {
            return ReadIntX(buffer, bytecount, ref offset);
        }

        /// <summary>
        /// Reads a big-endian value of bytecount bytes and sign-extends it to 64 bits. Example: FF
        /// FE with 2 bytes gives -2.
        /// </summary>
        public static long ReadIntX(byte[] buffer, int bytecount, ref int offset)
        {
            byte[] tmp;

            // Check MostSignificateBit, if set -> negative number
            if ((buffer[offset] & 0x80) == 0)
            {
                tmp = new byte[8] {
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0
                };
            }
            else
            {
                tmp = new byte[8] {
                    0xff,
                    0xff,
                    0xff,
                    0xff,
                    0xff,
                    0xff,
                    0xff,
                    0xff
                };
            }

            for (int i = 0; i < bytecount; i++)
            {
                // Fills tmp from the low end, reversing big-endian into the little-endian order
                // BitConverter expects.
                tmp[i] = buffer[offset + ((bytecount - 1) - i)];
            }

            offset += bytecount;

            return BitConverter.ToInt64(tmp, 0);
        }

        /// <summary>
        /// Reads an bool from an binary representation.
        /// </summary>
        /// <param name="buffer">the byte array, where the bool is</param>
        /// <param name="offset">the offset inside the byte array</param>
        public static bool ReadBoolean(byte[] buffer, ref int offset)
        {
            return (ReadByte(buffer, ref offset) != 0);
        }

        /// <summary>
        /// Reads an byte from an binary representation.
        /// </summary>
        /// <param name="buffer">the byte array, where the bool is</param>
        /// <param name="offset">the offset inside the byte array</param>
        public static byte ReadByte(byte[] buffer, ref int offset)
        {
            return buffer[offset++];
        }

        /// <summary>
        /// Reads an int64 from an binary representation.
        /// </summary>
        /// <param name="buffer">the byte array, where the bool is</param>
        /// <param name="offset">the offset inside the byte array </param>
        public static long ReadInt8(byte[] buffer, ref int offset)
        {
            return ReadIntX(buffer, 8, ref offset);
        }

        /// <summary>
        /// Reads an int64 from an binary representation.
        /// </summary>
        /// <param name="buffer">the byte array, where the bool is</param>
        /// <param name="offset">the offset inside the byte array </param>
        public static long ReadInt8(byte[] buffer, int offset)
        {
            return ReadIntX(buffer, 8, ref offset);
        }
    }
}
