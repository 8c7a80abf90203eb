/*
 * Loads branding overrides from an archive in the bin folder under the current working directory.
 * Init extracts each entry to a named memory stream, and InitFile handles each one by its exact
 * file name. A text entry is parsed as key and value line pairs into the text resources, an icon
 * becomes the window icon, and known PNG names become bitmaps on the image resources. Both
 * IsOemVersion flags are set only after every entry has been applied. Without the archive nothing
 * is touched, and the flags keep their previous values.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SolneDor.Base
{
	public class OemResourcesHandler
	{
		public Error Init()
		{
			var oresPath = FileUtils.CombinePath(Directory.GetCurrentDirectory(), "bin", "SolneDor.Ores.dll");

			if (File.Exists(oresPath))
			{
				ZipUtils.SetupZiplib();
				var files = ArchiveExtractorFactory
					.CreateSharpZipLibExtractor()
					.ExtractFilesWithNames(oresPath);
				foreach (var file in files)
				{
					InitFile(file);
				}
				SolneDor.TextResources.OemResources.IsOemVersion = true;
				SolneDor.ImageResources.OemResources.IsOemVersion = true;
			}
			// Error.OK is returned whether or not the archive exists. A failure inside an entry,
			// such as an unparsable version, propagates as an exception instead.
			return Error.OK;
		}

		private static void InitFile(System.Collections.Generic.KeyValuePair<string, MemoryStream> zipStream)
		{
			var fileName = zipStream.Key;
			// Names are matched exactly and case-sensitively, and any entry not listed here is
			// ignored.
			switch (fileName)
			{
				case "TextResources.txt":
					ConfigureTextResources(zipStream);
					break;
				case "ProgramIcon.ico":
					ConfigureProgramIcon(zipStream);
					break;
				case "LanratraVMS_Logo_512x512.png":
					ImageResources.OemResources.ClientLogo = CreateBitmapImage(zipStream.Value);
					break;
				case "SplashScreenBackground.png":
					ImageResources.OemResources.SplashScreenBackground = CreateBitmapImage(zipStream.Value);
					break;
				case "SplashScreenLoginButton.png":
					ImageResources.OemResources.SplashScreenLoginButton = CreateBitmapImage(zipStream.Value);
					break;
				case "Background.png":
					ImageResources.OemResources.BackgroundImageWaiting = CreateBitmapImage(zipStream.Value);
					break;
				case "BackgroundDark.png":
					ImageResources.OemResources.BackgroundDarkImageWaiting = CreateBitmapImage(zipStream.Value);
					break;
			}
		}

		/// <summary>
		/// Expects a key line followed by its value line, e.g. "ProductName" then the product text.
		/// Each non-blank line passes through all three handlers. The handler whose key matches
		/// reads the value line and writes it back through ref, so the loop resumes after the
		/// value.
		/// </summary>
		private static void ConfigureTextResources(System.Collections.Generic.KeyValuePair<string, MemoryStream> zipStream)
		{
			var streamReader = new StreamReader(zipStream.Value);
			var line = streamReader.ReadLine();

			while (line != null)
			{
				if (!string.IsNullOrWhiteSpace(line))
				{
					ConfigureProductName(ref line, streamReader);
					ConfigureVersionName(ref line, streamReader);
					ConfigureActivityBar(ref line, streamReader);
				}
				line = streamReader.ReadLine();
			}
		}

		private static void ConfigureProductName(ref string line, StreamReader reader)
		{
			if (line.Equals("ProductName"))
			{
				line = reader.ReadLine();

				if (!string.IsNullOrWhiteSpace(line))
				{
					TextResources.OemResources.ProductName = line;
				}
			}
		}

		private static void ConfigureVersionName(ref string line, StreamReader reader)
		{
			if (line.Equals("VersionName"))
			{
				line = reader.ReadLine();

				if (!string.IsNullOrWhiteSpace(line))
				{
					// Version.Parse throws on text such as "beta". A minor number of 0 marks a
					// beta, e.g. "3.0.12" sets IsBetaVersion to true and "3.1.12" sets it to
					// false. The line itself is stored unchanged.
					var version = Version.Parse(line);
					TextResources.OemResources.VersionName = line;
					TextResources.OemResources.IsBetaVersion = (0 == version.Minor);
				}
			}
		}

		private static void ConfigureActivityBar(ref string line, StreamReader reader)
		{
			if (line.Equals("ActivityBar"))
			{
				line = reader.ReadLine();
				var activityBarColor = GetColor(line);
				if (activityBarColor.IsOK())
				{
					TextResources.OemResources.ActivityBarColor = activityBarColor.ReturnValue;
				}
			}
		}

		private static void ConfigureProgramIcon(System.Collections.Generic.KeyValuePair<string, MemoryStream> zipStream)
		{
			var iconBitmapDecoder = new IconBitmapDecoder(zipStream.Value, BitmapCreateOptions.None, BitmapCacheOption.Default);
			ImageResources.OemResources.WindowIcon = (ImageSource)iconBitmapDecoder.Frames[0];
		}

		/// <summary>
		/// Parses "R,G,B" as an opaque colour, or "A,R,G,B" with alpha first, e.g. "30,175,157"
		/// gives alpha 255. A blank line or any other part count gives Error.Unknown, and the
		/// caller then keeps the old colour. A non-numeric part throws FormatException, and a part
		/// outside 0–255 throws OverflowException.
		/// </summary>
		private static MethodResult<Color> GetColor(string line)
		{
			if (!string.IsNullOrWhiteSpace(line))
			{
				var colors = line.Split(new[] { ',' });
				switch (colors.Length)
				{
					case 3:
						return new MethodResult<Color>(Color.FromArgb(
							Convert.ToByte(255),
							Convert.ToByte(Convert.ToInt32(colors[0])),
							Convert.ToByte(Convert.ToInt32(colors[1])),
							Convert.ToByte(Convert.ToInt32(colors[2]))));
					case 4:
						return new MethodResult<Color>(Color.FromArgb(
							Convert.ToByte(Convert.ToInt32(colors[0])),
							Convert.ToByte(Convert.ToInt32(colors[1])),
							Convert.ToByte(Convert.ToInt32(colors[2])),
							Convert.ToByte(Convert.ToInt32(colors[3]))));
				}
			}
			return new MethodResult<Color>(Error.Unknown);
		}

		private static BitmapImage CreateBitmapImage(Stream stream)
		{
			// The memory stream becomes the image source, and the default cache option does not
			// force a full read at EndInit. The stream therefore has to stay readable, and nothing
			// here disposes it.
			var bitmapImage = new BitmapImage();
			bitmapImage.BeginInit();
			bitmapImage.StreamSource = stream;
			bitmapImage.CacheOption = BitmapCacheOption.Default;
			bitmapImage.CreateOptions = BitmapCreateOptions.None;
			bitmapImage.EndInit();
			return bitmapImage;
		}
	}
}
