using System;
using System.Linq;
using SolneDor.UpdateServer.Enums;

namespace SolneDor.UpdateServerImpl.Helper
{
    /// <summary>
    /// Reads the names that the Oem members carry, and bounds times handed to the administration GUI.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The start of the update package names of this product, e.g. "SolneDor_V".
        /// </summary>
        public static string GetUpdateFileName(this Oem oem)
        {
            UpdateFileName attribute = GetAttribute<UpdateFileName>(oem);
            return attribute != null ? attribute.StringValue : string.Empty;
        }

        /// <summary>
        /// The product that an installed product name belongs to, or null for products of others.
        /// </summary>
        public static Oem? GetProduct(this string productName)
        {
            foreach (Oem oem in Enum.GetValues(typeof(Oem)))
            {
                ProductName attribute = GetAttribute<ProductName>(oem);
                if (oem != Oem.UNSPECIFIC && attribute != null && attribute.StringValue == productName)
                    return oem;
            }
            return null;
        }

        /// <summary>
        /// The time within the range that the GUI's date controls show (1753-01-01 to 9998-12-31);
        /// DateTime.MinValue, which stands for "never", becomes the lowest of them.
        /// </summary>
        public static DateTime TrimMinMax(this DateTime time)
        {
            DateTime min = new DateTime(1753, 1, 1);
            DateTime max = new DateTime(9998, 12, 31);
            return time < min ? min : time > max ? max : time;
        }

        private static T GetAttribute<T>(Oem oem) where T : Attribute
        {
            var field = typeof(Oem).GetField(oem.ToString());
            return field == null ? null : field.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
        }
    }
}
