/*
 * Wraps an int as a bandwidth mode with three named values, 0 for variable, 1 for constant and 2
 * for undefined, and compares modes only by that number. ToString turns the value into localized
 * text from the text resources.
 */
using SolneDor.TextResources;

namespace SolneDor.Base
{
    /// <summary>Defines the available bandwidth modes.</summary>
    public readonly struct BandwidthControlMode
    {
        /// <summary>Defines the bandwidth as variable (VBR).</summary>
        public static readonly BandwidthControlMode Variable = new BandwidthControlMode(0);

        /// <summary>Defines the bandwidth as constant (CBR).</summary>
        public static readonly BandwidthControlMode Constant = new BandwidthControlMode(1);

        /// <summary>Undefined.</summary>
        public static readonly BandwidthControlMode Undefined = new BandwidthControlMode(2);

        /// <summary>Hold the Value.</summary>
        public readonly int Value;

        /// <constructor>Creates BandwidthControlMode instance.</constructor>
        public BandwidthControlMode(int value)
        {
            Value = value;
        }

        /// <summary>
        /// Any int can be wrapped, so new BandwidthControlMode(5) differs from Undefined under ==
        /// although both print the undefined text.
        /// </summary>
        public static bool operator ==(BandwidthControlMode x, BandwidthControlMode y)
        {
            return x.Value == y.Value;
        }

        public static bool operator !=(BandwidthControlMode x, BandwidthControlMode y)
        {
            return x.Value != y.Value;
        }

        public override bool Equals(object o)
        {
            try
            {
                // A boxed mode is compared by Value. An object of another type makes the unboxing
                // cast throw, and the catch turns that into false.
                return (o != null) && (this == (BandwidthControlMode)o);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Ignores the instance it is called on and compares the two arguments;
        /// GetHashCode(BandwidthControlMode) below works the same way.
        /// </summary>
        public bool Equals(BandwidthControlMode bandwidthControlMode1, BandwidthControlMode bandwidthControlMode2)
        {
            return bandwidthControlMode1.Equals(bandwidthControlMode2);
        }

        public override int GetHashCode()
        {
            return Value;
        }

        public int GetHashCode(BandwidthControlMode bandwidthControlMode)
        {
            return bandwidthControlMode.GetHashCode();
        }

        public override string ToString()
        {
            switch (Value)
            {
                case 0:
                    return Resource1.BitrateVariable;
                case 1:
                    return Resource1.BitrateConstant;
                default:
                    return Resource1.Configuration_Undefined;
            }
        }
    }
}
