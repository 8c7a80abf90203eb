/*
 * Loads and saves one configuration object of type T as XML through XmlSerializer, at the path in
 * FileName. The constructor builds the serializer and the root header and footer bytes once.
 * LoadFromFile turns the file into a stream in one of three ways before deserializing, and
 * StoreToFile writes the whole document. FileName must be set before any load, store or
 * FileChangeDate call.
 */
using SolneDor.Base;

using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace SolneDor.Base.Configuration
{
	public class ConfigurationUtils<T> where T : new ()
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ConfigurationUtils<T>));

		/// <summary>
		/// Wraps short-format content in a root element named after T, with the xsi and xsd
		/// namespaces; for T = SipSettings the root is &lt;SipSettings ...&gt; and the footer
		/// &lt;/SipSettings&gt;.
		/// </summary>
		private const string HEADER_FORMAT = "<?xml version=\"1.0\"?><{0} xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">";
		private const string FOOTER_FORMAT = "</{0}>";

		public string FileName;

		public bool ShortFormat;

		private readonly XmlSerializer _serializer;

		private readonly byte[] _headerBytes;
		private readonly byte[] _footerBytes;

		public ConfigurationUtils()
		{
			_serializer = new XmlSerializer(typeof(T));
			var header = string.Format(HEADER_FORMAT, typeof (T).Name);
			var footer = string.Format(FOOTER_FORMAT, typeof (T).Name);
			_headerBytes = StringUtils.StringToByteArrayUTF8(header);
			_footerBytes = StringUtils.StringToByteArrayUTF8(footer);
		}

		/// <summary>
		/// Returns DateTime.MinValue for a missing file, so any real write time compares as newer.
		/// </summary>
		public DateTime FileChangeDate
		{
			get
			{
				FileInfo fileInfo = new FileInfo(FileName);
				return fileInfo.Exists ? fileInfo.LastWriteTime : DateTime.MinValue;
			}
		}

		public T LoadFromFile()
		{
			return LoadFromFile(string.Empty);
		}

		/// <summary>
		/// Load from file
		/// </summary>
		public T LoadFromFile(string className)
		{
			FileInfo fileInfo = new FileInfo(FileName);
			Stream stream = null;
			try
			{
				if(ShortFormat)
				{
					// A short-format file holds only the child elements, so header, file bytes and
					// footer are joined in one MemoryStream, which is rewound so Deserialize reads
					// from the start.
					byte[] configBytes = File.ReadAllBytes(FileName);
					stream = new MemoryStream();
					stream.Write(_headerBytes, 0, _headerBytes.Length);
					stream.Write(configBytes, 0, configBytes.Length);
					stream.Write(_footerBytes, 0, _footerBytes.Length);
					stream.Flush();
					stream.Seek(0, SeekOrigin.Begin);
				}
				else if (string.IsNullOrEmpty(className))
				{
					stream = fileInfo.OpenRead();
				}
				else
				{
					// Replaces every occurrence of className in the whole text, not just the root
					// tag, so a file saved under another root name deserializes as T.
					string configString = File.ReadAllText(FileName);
					configString = configString.Replace(className, typeof (T).Name);
					stream = new MemoryStream(Encoding.UTF8.GetBytes(configString));
				}
				T config = (T)_serializer.Deserialize(stream);
				if (Log.IsDebugEnabled())
				{
					Log.Debug("LoadFromFile", " No Error");
				}
				return config;
			}
			catch (Exception e)
			{ 
				Log.Error("LoadFromFile", "Cannot deserialize Configuration " + e);
				// A failed read or parse returns a default-constructed T instead of throwing.
				return new T();
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}

		/// <summary>
		/// Store to file
		/// </summary>
		public bool StoreToFile(T obj)
		{
			FileInfo fileInfo;

			try
			{
				fileInfo = new FileInfo(FileName);
				// FileInfo.Delete does nothing for a missing file; deleting first stops OpenWrite
				// from leaving old bytes after a shorter document.
				fileInfo.Delete();
			}
			catch (Exception e)
			{
				Log.Error("StoreToFile", "Cannot delete existing file " + e);
				return false;
			}

			Stream stream = null;
			try
			{
				stream = fileInfo.OpenWrite();
				_serializer.Serialize(stream, obj);
			}
			catch (Exception e)
			{
				Log.Error("StoreToFile", "Cannot serialize Configuration " + e);
				return false;
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}

			return true;
		}
	}
}
