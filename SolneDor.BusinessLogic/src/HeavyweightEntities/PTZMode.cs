/*
 * Wraps a PTZModeType, stored as an int ID so it can be serialized. The default is Relative.
 * PTZModeType turns any undefined ID back into Relative, and Name follows it. Equality and hashing
 * use the raw ID, so IDs 7 and 8 both show Relative yet are not equal.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class PTZMode
    {
        public PTZMode() : this(PTZModeType.Relative) { }

        public PTZMode(PTZModeType type)
        {
            ID = (int)type;
        }

        public string Name
        {
            get
            {
                switch (PTZModeType)
                {
                    case PTZModeType.Continuous:
                        return TextResources.Resource1.VideoSource_Continuous;
                    case PTZModeType.Absolute:
                        return TextResources.Resource1.VideoSource_Absolute;
                    default:
                        return TextResources.Resource1.VideoSource_Relative;
                }
            }
        }

        public int ID;

        public PTZModeType PTZModeType
        {
            get
            {
                // Undefined IDs that come from deserialized data fall back to Relative instead of
                // producing an unnamed enum value.
                if (Enum.IsDefined(typeof(PTZModeType), ID))
                {
                    return (PTZModeType)ID;
                }
                return PTZModeType.Relative;
            }
        }

        public override String ToString()
        {
            return Name;
        }

        public override int GetHashCode()
        {
            return ID;
        }

        public override bool Equals(Object obj)
        {
            var other = obj as PTZMode;
            if (other == null)
            {
                return false;
            }
            return other.ID == ID;
        }
    }
}
