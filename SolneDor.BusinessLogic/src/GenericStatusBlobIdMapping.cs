/*
 * Pairs a status value of any type with a blob ID, -1 until set; the parameterless constructor
 * serves XmlSerializer.
 */
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic
{
	[XmlType(TypeName = "GenericStatusBlobIdMapping")]
	public class GenericStatusBlobIdMapping<T>
	{
		public T Status;

		public long BlobID = -1;

		public GenericStatusBlobIdMapping()
		{
		}

		public GenericStatusBlobIdMapping(T status, long blobID)
		{
			Status = status;
			BlobID = blobID;
		}
	}
}
