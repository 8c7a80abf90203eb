/*
 * Treats a Blob as holding one byte array. The copy constructor keeps only the source's first
 * element, GetData returns that element or null, and SetData replaces whatever was stored with a
 * single array.
 */
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    public class SingleDataBlob : Blob
    {
        public SingleDataBlob()
        {
        }

        public SingleDataBlob(Blob blob)
        {
            if (blob.Data != null)
            {
                if (blob.Data.Count > 0)
                {
                    Data.Clear();
                    Data.Add(blob.Data[0]);
                }
            }
        }

        public byte[] GetData()
        {
            if (Data == null || Data.Count == 0)
            {
                return null;
            }

            return Data[0];
        }

        public void SetData(byte[] data)
        {
            Data.Clear();
            Data.Add(data);
        }
    }
}
