/*
 * Converts between SecureString and plain strings: one copies protected text out through unmanaged
 * memory, the other appends characters.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;


namespace Lanratra.Export.Contract.Extensions
{
    public static class SecureStringExtensions
    {
        public static string ToUnsecureString(this SecureString source)
        {
            // Null input gives an empty string, not an exception.
            if (source == null)
                return string.Empty;

            IntPtr pointer = IntPtr.Zero;
            try
            {
                pointer = Marshal.SecureStringToGlobalAllocUnicode(source);
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                // Zeroes and frees the unmanaged copy even when marshalling throws.
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        public static SecureString AppendString(this SecureString source, string str)
        {
            foreach (char c in str.ToCharArray())
                source.AppendChar(c);
            
            // Returns the same instance, so appends can be chained.
            return source;
        }
    }
}
