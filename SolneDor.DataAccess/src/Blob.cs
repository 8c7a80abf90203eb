/*
 * Builds a Blob from a GObject: the first child gives the ID, the second gives the type, and the
 * third is an array of byte-array entries. InstallationID is not set here and stays Guid.Empty.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class Blob
    {
        /// <summary>
        /// The log instance to use
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(Blob));

        public Guid InstallationID;
        public long ID;
        public long Type;
        public List<byte[]> Data;

        /// <summary>
        /// Data starts as an empty list so FromGObject can append to it directly.
        /// </summary>
        public Blob()
        {
            Data = new List<byte[]>();
        }

        public static Blob FromGObject(GObject sourceGObject)
        {
            Blob result;
            try
            {
                result = new Blob
                {
                    ID = sourceGObject.GetChildAt(0).AsInt8,
                    Type = sourceGObject.GetChildAt(1).AsInt8
                };

                var data = sourceGObject.GetChildAt(2);
                for (var i = 0; i < data.ChildCount; i++)
                {
                    var entry = data.GetChildAt(i);
                    // Null entries are skipped, so Data can hold fewer items than the array.
                    if (!entry.IsNull)
                    {
                        result.Data.Add(entry.AsByteArray);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parsing exception is logged at Info level and yields null rather than a
                // partial Blob, so callers must check for null.
                Log.Info(nameof(FromGObject), "Cannot create Blob from GObject: " + ex.Message);
                result = null;
            }

            return result;
        }
    }
}
