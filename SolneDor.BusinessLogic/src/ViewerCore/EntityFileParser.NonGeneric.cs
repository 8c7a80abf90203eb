/*
 * Turns a raw byte array into a VideoSourceEntity with XmlSerializer, in two separate ways. Both
 * return null when deserialization fails.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using SolneDor.BusinessLogic.HeavyweightEntities;


namespace SolneDor.BusinessLogic.ViewerCore
{
	public class EntityFileParser
	{
		private static readonly SolneDor.Base.ILogger Log = SolneDor.Base.LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region Parser

		/// <summary>
		/// Deserializes straight from a stream over the bytes; errors are logged at info level
		/// only. A null array fails in the MemoryStream constructor, outside the try, so the
		/// exception reaches the caller.
		/// </summary>
		public object GetParsedEntityWithMemoryStream(byte[] rawData)
		{
			object parsedEntity;
			using (var ms = new MemoryStream(rawData))
			{
				try
				{
					
					ms.Seek(0, SeekOrigin.Begin);
					XmlSerializer ser = new XmlSerializer(typeof(VideoSourceEntity));

					parsedEntity = ser.Deserialize(ms);
				}
				catch (Exception ex)
				{
					Log.Info("GetParsedEntityWithMemoryStream", "Could not parse Video Source Entity file - " + ex.Message);
					return null;
				}
			}
			return parsedEntity;
		}


		/// <summary>
		/// Decodes the bytes into text first with StreamReader, then deserializes from the string.
		/// The whole body is inside the try, so a null array also gives null, and errors are logged
		/// at error level with the full exception.
		/// </summary>
		public object GetParsedEntityWithStreamReader(byte[] rawData)
		{
			object parsedEntity;
			try
			{

				string content;
				using (var ms = new MemoryStream(rawData))
				{
					using (var reader = new StreamReader(ms))
					{
						content = reader.ReadToEnd();
					}
				}

				using (TextReader reader2 = new StringReader(content))
				{
					XmlSerializer ser = new XmlSerializer(typeof(VideoSourceEntity));

					parsedEntity = ser.Deserialize(reader2);
				}
			}
			catch (Exception ex)
			{
				Log.Error("GetParsedEntityWithStreamReader", "Exception: " + ex);
				return null;
			}
			return parsedEntity;
		}
		#endregion
	}
}
