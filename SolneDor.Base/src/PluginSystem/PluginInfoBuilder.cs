/*
 * Builds the per-file hash list for a plugin folder, using an injected file system and hash
 * algorithm; Dispose also disposes that hash algorithm.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Security.Cryptography;

namespace SolneDor.Base.PluginSystem
{
	public class PluginInfoBuilder : IPluginInfoBuilder, IDisposable
	{
		#region Fields
		private readonly IFileSystem _fileSystem;
		private readonly HashAlgorithm _hashAlgorithm;
		#endregion

		public PluginInfoBuilder(IFileSystem fileSystem, HashAlgorithm hashAlgorithm)
		{
			_fileSystem = fileSystem;
			_hashAlgorithm = hashAlgorithm;
		}

		#region Methods
		
		public bool Check(string folderPath)
		{
			if(!_fileSystem.Directory.Exists(folderPath))
			{
				return false;
			}

			// Check looks only at the top folder, while Create also hashes DLLs in every
			// subfolder.
			if(_fileSystem.Directory.GetFiles(folderPath, "*.dll", SearchOption.TopDirectoryOnly).Length == 0)
			{
				return false;
			}

			return true;
		}

		public PluginInfo Create(string folderPath)
		{
			var pluginInfo = new PluginInfo();

			// Only FileHashes is filled; name, type, signing date and architecture keep their
			// defaults.
			string[] fileNames = _fileSystem.Directory.GetFiles(folderPath, "*.dll", SearchOption.AllDirectories);
			foreach(string fileName in fileNames)
			{
				byte[] hash;
				using(var fileStream = _fileSystem.File.OpenRead(fileName))
				{
					hash = _hashAlgorithm.ComputeHash(fileStream);
				}

				pluginInfo.FileHashes.Add(new FileHash
				{
					Name = GetRelativeName(folderPath, fileName),
					Hash = hash
				});
			}

			return pluginInfo;
		}

		private string GetRelativeName(string folderPath, string fullName)
		{
			// Removes the folder path text and one leading backslash, so C:\p\sub\a.dll with the
			// folder C:\p gives sub\a.dll.
			var relativeName = new FileInfo(fullName).FullName.Replace(folderPath, "");
			if(relativeName.StartsWith("\\"))
			{
				relativeName = relativeName.Substring(1);
			}
			return relativeName;
		}

		#endregion

		public void Dispose()
		{
			_hashAlgorithm?.Dispose();
		}
	}
}
