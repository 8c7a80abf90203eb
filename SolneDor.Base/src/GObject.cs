/*
 * A typed value tree: each node is either a simple value kept in SimpleValue (boolean, integer,
 * string or an array of these) or a LIST whose children are further nodes, with an optional name
 * and a null status. The type is fixed at construction; the As... accessors read or write
 * SimpleValue only when the node's type matches and otherwise return a default or do nothing.
 * Object2GObject turns plain .NET values into such trees, AddChild and Insert build lists by hand,
 * and SerializedSize walks the tree to count how many bytes the node and its children take.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SolneDor.Base
{
    public class GObject
    {
        protected static readonly ILogger Log = LoggerFactory.GetLogger(typeof(GObject));

        /// <summary>
        /// The byte code stored as a node's type. Because aliases share values with these members,
        /// a switch case or comparison on LIST also matches every alias set to LIST.
        /// </summary>
        public enum TYPE : byte
        {
            BOOLEAN = 0x00,
            BOOL_ARRAY = 0x40, //64
            INT4 = 0x01,
            INT4_ARRAY = 0x41,
            INT8 = 0x02,
            INT8_ARRAY = 0x42, //66
            STRING = 0x45, //69
            BYTE_ARRAY = 0x46, //70
            LIST = 0x4F,
            // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
            _RPC_METHOD_CALL = LIST,
            ARCH_VERSION = 80,
            ARR = LIST,
            ARRAY = LIST,
            BIN = BYTE_ARRAY,
            BINARY = BYTE_ARRAY,
            BYTEARRAY = BYTE_ARRAY,
            COMPLEX = LIST,
            GP_INT = INT4,
            GP_INT8 = INT8,
            GP_STRUCT = LIST,
            INT = INT4,
            Int4 = INT4,
            LPR_EVENT = LIST,
            MAP = LIST,
            METHOD_CALL = LIST,
            OBJECT = LIST,
            Object = LIST,
            OT_BYTEARRAY = BYTE_ARRAY,
            OT_INTEGER_4 = INT4,
            OT_STRUCTURE = LIST,
            RESPONSE = LIST,
            Segment = LIST,
            SEQ = LIST,
            SEQUENCE = LIST,
            SREQUEST = LIST,
            SRPC = LIST,
            SRPC_OBJECT = LIST,
            STRUCTURE = LIST,
            T_DEFAULT = LIST,
        };

        /// <summary>
        /// Children of a LIST node, created by the type constructor for LIST or lazily by AddChild,
        /// and left null for simple types.
        /// </summary>
        private List<GObject> _childValues;
        private readonly TYPE _typeProperty;
        /// <summary>
        /// Boxed value of a simple node; its runtime type must match the node type, because the
        /// As... getters unbox it with a direct cast.
        /// </summary>
        public object SimpleValue;
        private STATUS _statusProperty;
        private string _nameProperty;
        /// <summary>
        /// Same test as IsComplex: only LIST nodes keep children by index.
        /// </summary>
        public bool FindByIndex => FindByIndexType(_typeProperty);
        public bool IsComplex => IsComplexType(_typeProperty);
        public bool IsArray => IsArrayType();
        public bool IsSimple => IsSimpleType(_typeProperty);
        public bool IsNull => _statusProperty == STATUS.NULL;

        public int ChildCount
        {
            get
            {
                // A null node reports no children even if its list still holds some.
                if (_statusProperty == STATUS.NULL)
                {
                    return 0;
                }
                return _childValues?.Count ?? 0;
            }
        }

        public TYPE Type => _typeProperty;

        public bool IsBoolean => _typeProperty == TYPE.BOOLEAN;
        public bool AsBoolean
        {
            // Unboxes SimpleValue, so a BOOLEAN node whose value was never set throws
            // NullReferenceException here; a node of any other type reads as false.
            get { return _typeProperty == TYPE.BOOLEAN ? (bool)SimpleValue : false; }
            set
            {
                // Writes only on a matching type; on any other type the value is dropped without
                // notice, as in every setter below.
                if (_typeProperty == TYPE.BOOLEAN)
                {
                    SimpleValue = value;
                }
            }
        }

        public bool IsBoolArray => _typeProperty == TYPE.BOOL_ARRAY;
        public bool[] AsBoolArray
        {
            get => _typeProperty == TYPE.BOOL_ARRAY ? (bool[])SimpleValue : null;
            set
            {
                if (_typeProperty == TYPE.BOOL_ARRAY)
                {
                    SimpleValue = value;
                }
            }
        }

        public bool IsInt4 => _typeProperty == TYPE.INT4;
        public int AsInt4
        {
            get
            {
                // A non-INT4 node reads as -1, which can't be told apart from a stored -1, so
                // check IsInt4 first; an INT4 node built without a value throws on the unboxing.
                return _typeProperty == TYPE.INT4 ? (int)SimpleValue : -1;
            }
            set
            {
                if (_typeProperty == TYPE.INT4)
                {
                    SimpleValue = value;
                }
            }
        }

        public bool IsInt4Array => _typeProperty == TYPE.INT4_ARRAY;

        public int[] AsInt4Array
        {
            get
            {
                return _typeProperty == TYPE.INT4_ARRAY ? (int[])SimpleValue : null;
            }
            set
            {
                if (_typeProperty == TYPE.INT4_ARRAY)
                {
                    SimpleValue = value;
                }
            }
        }

        public bool IsInt8 => _typeProperty == TYPE.INT8;
        public long AsInt8
        {
            get
            {
                return _typeProperty == TYPE.INT8 ? (long)SimpleValue : -1;
            }
            set
            {
                if (_typeProperty == TYPE.INT8)
                {
                    SimpleValue = value;
                }
            }
        }

        public bool IsInt8Array => _typeProperty == TYPE.INT8_ARRAY;

        public long[] AsInt8Array
        {
            get
            {
                return _typeProperty == TYPE.INT8_ARRAY ? (long[])SimpleValue : null;
            }
            set
            {
                if (_typeProperty == TYPE.INT8_ARRAY)
                {
                    SimpleValue = value;
                }
            }
        }

        public bool IsString => _typeProperty == TYPE.STRING;

        public string AsString
        {
            get
            {
                // Non-string nodes give string.Empty rather than null, but a STRING node holding
                // null still returns null.
                return _typeProperty == TYPE.STRING ? (string)SimpleValue : string.Empty;
            }
            set
            {
                if (_typeProperty == TYPE.STRING)
                {
                    SimpleValue = value;
                }
            }
        }

        public bool IsByteArray => _typeProperty == TYPE.BYTE_ARRAY;

        public byte[] AsByteArray
        {
            get
            {
                return _typeProperty == TYPE.BYTE_ARRAY ? (byte[])SimpleValue : null;
            }
            set
            {
                if (_typeProperty == TYPE.BYTE_ARRAY)
                {
                    SimpleValue = value;
                }
            }
        }

        /// <summary>
        /// One byte for the type, then, for a non-null node, the value size plus a 4-byte length
        /// for lists, arrays and strings. An INT4 is 1 + 4 = 5; an INT4_ARRAY of 3 items is 1 + 12
        /// + 4 = 17; the string "abc" is 1 + 3 + 4 = 8; a LIST of two INT4 nodes is 1 + 10 + 4 =
        /// 15; a null node of any type is 1.
        /// </summary>
        public int SerializedSize
        {
            get
            {
                int s = 1;
                if (!IsNull)
                {
                    s += SerializedValueSize;
                    if (IsComplex || IsArray)
                    {
                        s += 4;
                    }
                }
                return s;
            }
        }

        /// <summary>
        /// Payload size alone, without type byte or length. Array and string cases read through the
        /// typed getters, so a value left null throws; ARCH_VERSION matches no case and reaches the
        /// default throw.
        /// </summary>
        public int SerializedValueSize
        {
            get
            {
                switch (_typeProperty)
                {
                    case TYPE.BOOLEAN:
                        return 1;
                    case TYPE.BOOL_ARRAY:
                        return AsBoolArray.Length;
                    case TYPE.INT4:
                        return 4;
                    case TYPE.INT4_ARRAY:
                        return 4 * AsInt4Array.Length;
                    case TYPE.INT8:
                        return 8;
                    case TYPE.INT8_ARRAY:
                        return 8 * AsInt8Array.Length;
                    case TYPE.STRING:
                        // Counts UTF-8 bytes, not characters: "é" counts as 2.
                        return new UTF8Encoding().GetByteCount(AsString);
                    case TYPE.BYTE_ARRAY:
                        return AsByteArray.Length;
                    case TYPE.LIST:
                        int s = 0;
                        // A null LIST gives 0 when this property is read directly; otherwise each
                        // child adds its full SerializedSize, recursing through nested lists.
                        if (!IsNull)
                        {
                            foreach (GObject c in _childValues)
                            {
                                s += c.SerializedSize;
                            }
                        }
                        return s;
                        default:
                            throw new Exception("this should not be possible");
                }
            }
        }

        /// <summary>
        /// Only two states are kept: NULL, or 0 for anything else, so assigning Flags.COMPLEX or
        /// any other value stores 0.
        /// </summary>
        public STATUS Status
        {
            get
            {
                return _statusProperty;
            }
            set
            {
                if (value == STATUS.NULL)
                {
                    _statusProperty = STATUS.NULL;
                }
                else
                {
                    _statusProperty = 0;
                }
            }
        }

        public string Name
        {
            get { return _nameProperty; }
            set { _nameProperty = value; }
        }

        public enum STATUS : byte { NULL = 0x80 };

        /// <summary>
        /// The INT4 value that closes a tagged sequence (after the ARCH_VERSION tag and its data).
        /// </summary>
        public const int TAG_END = -1;

        public static class Flags
        {
            public const STATUS COMPLEX = (STATUS)0x40;
        }

        /// <summary>
        /// Chains to the type constructor, so a LIST already has its empty child list before name
        /// and null status are set.
        /// </summary>
        public GObject(TYPE type, string name, bool isNull) : this(type)
        {
            _nameProperty = name;
            Name = name;
            if (isNull)
            {
                _statusProperty = STATUS.NULL;
            }
        }

        /// <summary>
        /// Creates a named, non-null object with no value yet. Use the three-argument form to get a
        /// null object.
        /// </summary>
        public GObject(TYPE type, string name) : this(type, name, false)
        { }

        public GObject(string name, long value) : this(TYPE.INT8, name, false)
        {
            SimpleValue = value;
        }

        /// <summary>
        /// Only LIST nodes get a child list; simple nodes keep SimpleValue null until a typed
        /// constructor or setter fills it.
        /// </summary>
        public GObject(TYPE type)
        {
            _typeProperty = type;
            if (IsComplex)
            {
                _childValues = new List<GObject>();
            }
        }

        public GObject(bool value) : this(TYPE.BOOLEAN)
        {
            SimpleValue = value;
        }

        public GObject(bool[] value) : this(TYPE.BOOL_ARRAY)
        {
            SimpleValue = value;
        }

        public GObject(int value) : this(TYPE.INT4)
        {
            SimpleValue = value;
        }

        public GObject(int[] value) : this(TYPE.INT4_ARRAY)
        {
            SimpleValue = value;
        }

        public GObject(long value) : this(TYPE.INT8)
        {
            SimpleValue = value;
        }

        public GObject(long[] value) : this(TYPE.INT8_ARRAY)
        {
            SimpleValue = value;
        }

        public GObject(string value) : this(TYPE.STRING)
        {
            SimpleValue = value;
        }

        public GObject(byte[] value) : this(TYPE.BYTE_ARRAY)
        {
            SimpleValue = value;
        }


        /// <summary>
        /// ToList copies the sequence into a new list, so later changes to the source don't reach
        /// this node.
        /// </summary>
        private GObject(IEnumerable<GObject> list)
        {
            _typeProperty = TYPE.LIST;
            _childValues = list.ToList();
        }

        /// <summary>
        /// Everything but LIST counts as simple, arrays and ARCH_VERSION included.
        /// </summary>
        public static bool IsSimpleType(TYPE type)
        {
            return !IsComplexType(type);
        }

        protected static bool IsComplexType(TYPE type)
        {
            return type == TYPE.LIST;
        }

        protected static bool FindByIndexType(TYPE type)
        {
            return type == TYPE.LIST;
        }

        /// <summary>
        /// An explicit null argument array picks the string constructor, giving a STRING node whose
        /// value is the name itself. One argument converts directly, so Object2GObject("x", 5)
        /// yields an INT4 named x; several arguments, or an empty array, give a LIST with one
        /// converted child per argument.
        /// </summary>
        public static GObject Object2GObject(string name, params object[] param)
        {
            GObject output;

            if (param == null)
            {
                output = new GObject(name) { Name = name };
            }
            else if (param.Length == 1) // one param => its a one -> one converting
            {
                output = Object2GObjectRec(param[0]);
            }
            else // more params to one object => create a list
            {
                output = new GObject(TYPE.LIST);
                for (int i = 0; i < param.Length; i++)
                {
                    output.AddChild(Object2GObjectRec(param[i]));
                }
            }

            output.Name = name;
            return output;
        }

        /// <summary>
        /// Case order matters: byte[], long[] and int[] are caught before the general Array case
        /// and become single array nodes, while any other array, bool[] included, becomes a LIST of
        /// converted elements. Sequences of int, long or string become LISTs of single values, not
        /// array nodes. A null value matches no case and throws NullReferenceException at
        /// o.GetType().
        /// </summary>
        private static GObject Object2GObjectRec(object o)
        {
            switch (o)
            {
                case long l: return new GObject(l);
                case bool b: return new GObject(b);
                case int i: return new GObject(i);
                case string s: return new GObject(s);
                case byte[] b: return new GObject(b);
                case long[] l: return new GObject(l);
                case int[] i: return new GObject(i);
                // Enums with an int or long underlying type become INT4 or INT8 nodes holding
                // their numeric value; any other underlying type breaks out to the
                // unsupported-type exception.
                case Enum _: {
                    if (Enum.GetUnderlyingType(o.GetType()) == typeof(int))
                    {
                        return new GObject((int)o);
                    }
                    if (Enum.GetUnderlyingType(o.GetType()) == typeof(long))
                    {
                        return new GObject((long)o);
                    }
                    break;
                }
                // Dates become INT8 nodes through TimeConversion.DateTimeToLong.
                case DateTime d: return new GObject(TimeConversion.DateTimeToLong(d));
                case Array array:
                    return new GObject(array.Cast<object>().ToList().ConvertAll(new Converter<object, GObject>(Object2GObjectRec)));
                case IEnumerable<int> e: return new GObject(e.ToList().ConvertAll(x => new GObject(x)));
                case IEnumerable<long> e: return new GObject(e.ToList().ConvertAll(x => new GObject(x)));
                case IEnumerable<string> e: return new GObject(e.ToList().ConvertAll(x => new GObject(x)));
                // Floating-point values have no node type and throw the same exception as unknown
                // types.
                case Single _:
                    throw new NotImplementedException("Unsupported Type [ " + o.GetType() + " ]");
                case Double _:
                    throw new NotImplementedException("Unsupported Type [ " + o.GetType() + " ]");
            }
            throw new NotImplementedException("Unsupported Type [ " + o.GetType() + " ]");
        }

        /// <summary>
        /// Length check first, then element-wise Equals; a null element in first throws.
        /// </summary>
        private bool CompareReferenceTypes(object[] first, object[] second)
        {
            if (first.GetLength(0) != second.GetLength(0))
            {
                return false;
            }
            for (int i = 0; i < first.GetLength(0); i++)
            {
                if (!first[i].Equals(second[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Simple nodes hash their value, so equal ints hash alike while arrays hash by reference;
        /// LIST nodes hash their list instance, so two lists with identical children usually hash
        /// differently.
        /// </summary>
        public override int GetHashCode()
        {
            if (IsSimple)
            {
                return SimpleValue?.GetHashCode() ?? 0;
            }
            else
            {
                return _childValues.GetHashCode();
            }
        }

        /// <summary>
        /// Null children are ignored and adding to a simple node only logs an error.
        /// </summary>
        public void AddChild(GObject child)
        {
            if (child == null)
            {
                return;
            }
            if (!IsComplex)
            {
                Log.Error("AddChild", "Adding child to a non complex GObject ?????");
            }
            else
            {
                if (_childValues == null)
                {
                    _childValues = new List<GObject>();
                }
                if (FindByIndex)
                {
                    _childValues.Add(child);
                }
            }
        }

        /// <summary>
        /// Does nothing on simple nodes; an index outside 0 to ChildCount throws from List.Insert,
        /// and unlike AddChild a null child is inserted as is.
        /// </summary>
        public void Insert(int index, GObject child)
        {
            if (!FindByIndex)
            {
                return;
            }
            _childValues.Insert(index, child);
        }

        /// <summary>
        /// Returns null for simple nodes and for an out-of-range index instead of throwing.
        /// </summary>
        public GObject GetChildAt(int index)
        {
            if (FindByIndex)
            {
                if (index < 0 || index >= _childValues.Count)
                {
                    return null;
                }
                return _childValues[index];
            }
            return null;
        }

        /// <summary>
        /// Hands out the node's own list, not a copy, so edits through it change the node.
        /// </summary>
        public IList<GObject> GetChildren()
        {
            if (IsComplex)
            {
                return _childValues;
            }
            return null;
        }

        /// <summary>
        /// Gives for example "GObject [5, INT4]"; for a LIST node, .NET does not define which of
        /// the aliases sharing that value is printed.
        /// </summary>
        public override string ToString()
        {
            return "GObject ["
                + (IsNull ? "null" : (IsSimple ? SimpleValue : "complex")) + ", "
                + _typeProperty + "]";
        }
        /// <summary>
        /// One ToString line per node in depth-first order without indentation, so nesting can't be
        /// read back; children of null lists are skipped.
        /// </summary>
        public string ToStringExtended()
        {
            string ret = "";
            ret += ToString();
            ret += Environment.NewLine;
            if (IsComplex && !IsNull)
            {
                foreach (GObject c in _childValues)
                {
                    ret += c.ToStringExtended();
                }
            }
            return ret;
        }
        /// <summary>
        /// STRING is included here, which is why SerializedSize adds a 4-byte length to strings.
        /// </summary>
        private bool IsArrayType()
        {
            return Type == TYPE.BOOL_ARRAY
                    || Type == TYPE.BYTE_ARRAY
                    || Type == TYPE.INT4_ARRAY
                    || Type == TYPE.INT8_ARRAY
                    || Type == TYPE.STRING;
        }
    }
}
