/*
 * Reads a plugin folder's plugin.xml and decides whether the plugin is signed. GetPluginInfo
 * deserializes the description, then ValidatePluginInfo hashes each listed file again. It then
 * checks plugin.sig over the bytes of plugin.xml, using the public key of the certificate from the
 * injected reader. Any exception during reading or validation is logged and leaves SignatureValid
 * false.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;

namespace SolneDor.Base.PluginSystem
{
	public class SeiPluginValidator
	{
		private static ILogger Log = LoggerFactory.GetLogger(typeof(SeiPluginValidator));

		#region Constructor

		public SeiPluginValidator(IFileSystem fileSystem, HashAlgorithm hashAlgorithm, ICertificateReader certReader)
		{
			_fileSystem = fileSystem;
			_hashAlgorithm = hashAlgorithm;
			_certReader = certReader;
		}

		#endregion

		#region Public methods

		public PluginInfo GetPluginInfo(string pluginDirectoryName)
		{
			IDirectoryInfo dirInfo = _fileSystem.DirectoryInfo.New(pluginDirectoryName);

			IFileInfo infoFile = dirInfo.GetFiles().FirstOrDefault(f => f.Name.Equals("plugin.xml"));

			IFileInfo sigFile = dirInfo.GetFiles().FirstOrDefault(f => f.Name.Equals("plugin.sig"));

			// These defaults are returned only when plugin.xml is absent or cannot be
			// deserialized: the folder name, the misc type, x64 and unsigned.
			PluginInfo pluginInfo = new PluginInfo()
			{
				Name = dirInfo.Name,
				SignatureValid = false,
				Type = PluginInfo.TYPE_MISC,
				Architecture = PluginInfo.ARCHITECTURE_X64
			};

			if (infoFile != null)
			{
				try
				{
					// Replaces the defaults entirely, so any field missing from the XML gets its
					// type default rather than the values above.
					pluginInfo = ReadFromFile(infoFile);

					ValidatePluginInfo(pluginDirectoryName, infoFile, sigFile, pluginInfo);
				}
				catch (Exception ex)
				{
					Log.Error(nameof(GetPluginInfo), $"{ex.GetType().Name}: {ex.Message} at {ex.Source}\n{ex.StackTrace}");
					// If deserialization threw, the defaults are returned; if validation threw,
					// the deserialized object is returned, marked unsigned.
					pluginInfo.SignatureValid = false;
				}
			}

			return pluginInfo;
		}
		#endregion Public methods

		#region Private Methods

		private void ValidatePluginInfo(string pluginDirectoryName, IFileInfo infoFile, IFileInfo sigFile, PluginInfo pluginInfo)
		{
			// Every listed file must lie inside the plugin folder and match its recorded hash, and
			// the first failure stops validation with SignatureValid false. An empty hash list
			// passes this step.
			foreach (var fHash in pluginInfo.FileHashes)
			{
				string filePath = Path.Combine(pluginDirectoryName, fHash.Name);
				if (!IsInsideDirectory(pluginDirectoryName, filePath))
				{
					pluginInfo.SignatureValid = false;
					return;
				}

				byte[] buffer = _fileSystem.File.ReadAllBytes(filePath);
				byte[] hashSum = _hashAlgorithm.ComputeHash(buffer);

				if (!hashSum.SequenceEqual(fHash.Hash))
				{
					pluginInfo.SignatureValid = false;
					return;
				}
			}

			// Without plugin.sig nothing can be verified, so the plugin counts as unsigned even
			// when all the hashes matched.
			if (sigFile == null)
			{
				pluginInfo.SignatureValid = false;
				return;
			}

			string Oid = CryptoConfig.MapNameToOID("SHA1");
			byte[] infoBuffer = _fileSystem.File.ReadAllBytes(infoFile.FullName);
			byte[] sigBuffer = _fileSystem.File.ReadAllBytes(sigFile.FullName);

			var user = new X509Certificate2(_certReader.GetCertificateData());
			var rsa = (RSACryptoServiceProvider)user.PublicKey.Key;

			// Both checks must pass: VerifyData hashes plugin.xml itself with SHA-1, while
			// VerifyHash is given a SHA-1 of the same bytes computed here.
			bool dataVerified = rsa.VerifyData(infoBuffer, Oid, sigBuffer);
			bool hashVerified = rsa.VerifyHash(new SHA1Managed().ComputeHash(infoBuffer), Oid, sigBuffer);
			pluginInfo.SignatureValid = dataVerified && hashVerified;
		}

		private bool IsInsideDirectory(string baseDirectory, string path)
		{
			// Normalizes both paths and appends a trailing separator to the base, so that
			// C:\plug2\a.dll does not match the base C:\plug; the prefix comparison ignores case.
			string basePath = _fileSystem.Path.GetFullPath(baseDirectory);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				basePath += Path.DirectorySeparatorChar;
			}
			string fullPath = _fileSystem.Path.GetFullPath(path);
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		private PluginInfo ReadFromFile(IFileInfo file)
		{
			PluginInfo pluginInfo;

			var serializer = new XmlSerializer(typeof(PluginInfo));

			using (Stream stream = file.OpenRead())
			{
				pluginInfo = (PluginInfo)serializer.Deserialize(stream);
			}

			return pluginInfo;
		}
		#endregion

		#region Fields
		private readonly IFileSystem _fileSystem;
		private readonly HashAlgorithm _hashAlgorithm;
		private readonly ICertificateReader _certReader;
		#endregion
	}
}
