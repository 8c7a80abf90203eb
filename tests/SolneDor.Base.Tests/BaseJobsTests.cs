using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using NUnit.Framework;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using SolneDor.Base.Configuration;
using SolneDor.Base.Cryptography;

namespace SolneDor.Base.Tests
{
    /// <summary>
    /// One test per job of SolneDor.Base, run through the part's own classes.
    /// </summary>
    public class BaseJobsTests
    {
        private string _dir;

        [SetUp]
        public void CreateDirectory()
        {
            _dir = Path.Combine(Path.GetTempPath(), "058tests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
        }

        [TearDown]
        public void DeleteDirectory()
        {
            CommandLineArguments.Current = new CommandLineArguments();
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        [Test]
        public void LoggerFactoryWritesToTheLog4NetFile()
        {
            string logFile = Path.Combine(_dir, "client.log");
            LoggerFactory.InitFromFileOrDefault("no-such-file.log4net", logFile);

            LoggerFactory.GetLogger(typeof(BaseJobsTests)).Info("Method", "message to the file");

            using (var reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                string text = reader.ReadToEnd();
                StringAssert.Contains("message to the file", text);
                StringAssert.Contains("INFO", text);
            }
        }

        [Test]
        public void ConfigurationIsCopiedFromTheDefaultFileWhenLoadingFailsAndSaved()
        {
            CommandLineArguments.Current = CommandLineArguments.Parse(new[] { "config:" + _dir });
            string file = Path.Combine(_dir, "client.conf.xml");
            File.WriteAllText(file, "not xml");

            Assert.IsFalse(ConfigurationManager.TryLoadLoadFromDefaultFolder("client.conf.xml", out Configuration.Configuration conf));
            Assert.IsTrue(ConfigurationManager.CopyDefaultFile("client.conf.xml", out string destination));
            Assert.AreEqual(file, destination);
            Assert.IsTrue(ConfigurationManager.TryLoadLoadFromDefaultFolder("client.conf.xml", out conf));
            // Loading completes the configuration with the default shortcuts.
            Assert.IsTrue(conf.KeyboardShortcuts.Any(k => k.Action == KeyboardShortcutAction.Fullscreen));

            conf.AskDelete = false;
            conf.Installations.Add(new InstallationSettings { DefaultName = "second", SortIndex = -1 });
            conf.Installations.Add(new InstallationSettings { DefaultName = "first", SortIndex = 0 });
            ConfigurationManager.Save(conf);

            Assert.IsTrue(ConfigurationManager.TryLoadLoadFromDefaultFolder("client.conf.xml", out Configuration.Configuration loaded));
            Assert.IsFalse(loaded.AskDelete);
            CollectionAssert.AreEqual(new[] { "first", "second" }, loaded.Installations.Select(i => i.DefaultName));
            CollectionAssert.AreEqual(new[] { 0, 1 }, loaded.Installations.Select(i => i.SortIndex));
        }

        [Test]
        public void CryptUtilsAesAndDesRoundTrip()
        {
            byte[] plain = Encoding.UTF8.GetBytes("video management");
            byte[] aesKey = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            byte[] desKey = Enumerable.Range(1, 8).Select(i => (byte)i).ToArray();

            Assert.AreEqual(0, CryptUtils.EncryptAES128(aesKey, plain, out byte[] aesCipher));
            Assert.AreEqual(0, CryptUtils.DecryptAES128(aesKey, aesCipher, out byte[] aesPlain));
            // DES works without padding of its own: the caller pads to whole blocks.
            Assert.AreEqual(0, CryptUtils.EncryptDES(desKey, CryptUtils.AddPadding(8, plain), out byte[] desCipher));
            Assert.AreEqual(0, CryptUtils.DecryptDES(desKey, desCipher, out byte[] desPlain));

            CollectionAssert.AreNotEqual(plain, aesCipher.Take(plain.Length));
            CollectionAssert.AreEqual(plain, aesPlain);
            CollectionAssert.AreEqual(plain, CryptUtils.RemovePadding(desPlain));
        }

        [Test]
        public void AesEncryptionWithPbkdf2KeyDecryptsWithGcm()
        {
            byte[] salt = Encoding.UTF8.GetBytes("salt1234");
            KeyParameter key = new Pbkdf2KeyGenerator().CreateKey("password", salt);
            byte[] plain = Encoding.UTF8.GetBytes("exported sequence");

            byte[] encrypted = new AesEncryption(key).Encrypt(plain);

            var cipher = new GcmBlockCipher(new AesEngine());
            cipher.Init(false, new AeadParameters(key, 128, encrypted.Take(16).ToArray(), new byte[0]));
            byte[] body = encrypted.Skip(16).ToArray();
            byte[] decrypted = new byte[cipher.GetOutputSize(body.Length)];
            int length = cipher.ProcessBytes(body, 0, body.Length, decrypted, 0);
            length += cipher.DoFinal(decrypted, length);
            CollectionAssert.AreEqual(plain, decrypted.Take(length));
        }

        [Test]
        public void Pbkdf2KeyIsPbkdf2WithHmacSha256()
        {
            byte[] salt = Encoding.UTF8.GetBytes("salt1234");
            byte[] expected;
            using (var pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes("password"), salt, 65536, HashAlgorithmName.SHA256))
            {
                expected = pbkdf2.GetBytes(32);
            }

            CollectionAssert.AreEqual(expected, new Pbkdf2KeyGenerator().CreateKey("password", salt).GetKey());
        }

        [Test]
        public void BothArchiveExtractorsExtractAZip()
        {
            string zip = CreateZip(("folder/a.txt", "first"), ("b.txt", "second"));
            var extractors = new[]
            {
                ArchiveExtractorFactory.CreateDefaultExtractor(new FileSystem()),
                ArchiveExtractorFactory.CreateSharpZipLibExtractor()
            };

            foreach (IArchiveExtractor extractor in extractors)
            {
                Dictionary<string, MemoryStream> files = extractor.ExtractFilesWithNames(zip);
                Assert.AreEqual("first", ReadAll(files["folder/a.txt"]), extractor.GetType().Name);
                Assert.AreEqual("second", ReadAll(extractor.ExtractFile(zip, "b.txt")), extractor.GetType().Name);

                string outFolder = Path.Combine(_dir, extractor.GetType().Name);
                extractor.ExtractArchive(zip, outFolder);
                Assert.AreEqual("first", File.ReadAllText(Path.Combine(outFolder, "folder", "a.txt")), extractor.GetType().Name);
            }
        }

        [Test]
        public void GObjectTreeIsWrittenAndReadBack()
        {
            var tree = new GObject(GObject.TYPE.LIST, "request", false);
            tree.AddChild(new GObject(42));
            tree.AddChild(new GObject(1234567890123L));
            tree.AddChild(new GObject("text"));
            tree.AddChild(new GObject(new byte[] { 1, 2, 3 }));
            tree.AddChild(new GObject(new[] { true, false }));
            var inner = new GObject(GObject.TYPE.LIST, "inner", false);
            inner.AddChild(new GObject(new long[] { 5, -6 }));
            inner.AddChild(new GObject(new[] { 7, -8 }));
            tree.AddChild(inner);

            GObject read = ByteArraySerializer.ByteArrayToGObject(ByteArraySerializer.GObjectToByteArray(tree));

            Assert.AreEqual(6, read.ChildCount);
            Assert.AreEqual(42, read.GetChildAt(0).AsInt4);
            Assert.AreEqual(1234567890123L, read.GetChildAt(1).AsInt8);
            Assert.AreEqual("text", read.GetChildAt(2).AsString);
            CollectionAssert.AreEqual(new byte[] { 1, 2, 3 }, read.GetChildAt(3).AsByteArray);
            CollectionAssert.AreEqual(new[] { true, false }, read.GetChildAt(4).AsBoolArray);
            CollectionAssert.AreEqual(new long[] { 5, -6 }, read.GetChildAt(5).GetChildAt(0).AsInt8Array);
            CollectionAssert.AreEqual(new[] { 7, -8 }, read.GetChildAt(5).GetChildAt(1).AsInt4Array);
        }

        [Test]
        public void AnAudioFrameGetsItsSampleRateAndSegmentPayloadBehindTheHeader()
        {
            byte[] buffer = { 9, 9, 1, 2, 3, 4, 9 };
            var frame = new MediaFrame(buffer, 0, FrameType.MPEG4_FRAME_TYPE_IFRAME, Error.OK)
            {
                AudioBitrate = 128,
                AudioSampleRate = 44100,
                MediaCodec = MediaCodec.PCM,
                MediaFrameDataArraySegment = new ArraySegment<byte>(buffer, 2, 4)
            };

            MediaFrame.CreateAndAddMediaFrameHeader(ref frame);

            byte[] data = (byte[])frame.FrameData;
            Assert.AreEqual(44100, ByteArraySerializer.ReadInt4(data, 4));
            CollectionAssert.AreEqual(new byte[] { 1, 2, 3, 4 }, data.Skip(16));
        }

        [Test]
        public void AWaveWriterOpenedAgainRecordsOnlyTheSecondFilesData()
        {
            var writer = new WaveWriter();
            writer.Open(Path.Combine(_dir, "first.wav"), new WaveFormat());
            writer.Write(new byte[10]);
            writer.Close();
            string second = Path.Combine(_dir, "second.wav");
            writer.Open(second, new WaveFormat());
            writer.Write(new byte[4]);
            writer.Close();

            byte[] wave = File.ReadAllBytes(second);
            Assert.AreEqual(wave.Length - 8, BitConverter.ToInt32(wave, 4));
            Assert.AreEqual(4, BitConverter.ToInt32(wave, 52));
        }

        [Test]
        public void ABlockingContainerHandsItsValueToOnlyOneOfTwoWaitingReaders()
        {
            var container = new BlockingContainer<string>(new VmsTimeout(1000));
            var results = new string[2];
            var readers = new[]
            {
                new Thread(() => results[0] = container.GetValueWhenAvailable()),
                new Thread(() => results[1] = container.GetValueWhenAvailable())
            };
            foreach (var reader in readers) reader.Start();
            while (readers.Any(r => r.ThreadState != ThreadState.WaitSleepJoin)) Thread.Sleep(10);

            container.Content = "result";
            foreach (var reader in readers) reader.Join();

            CollectionAssert.AreEquivalent(new[] { "result", null }, results);
        }

        private string CreateZip(params (string Name, string Text)[] entries)
        {
            string zip = Path.Combine(_dir, "test.zip");
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                foreach (var entry in entries)
                {
                    using (var writer = new StreamWriter(archive.CreateEntry(entry.Name).Open()))
                    {
                        writer.Write(entry.Text);
                    }
                }
            }
            return zip;
        }

        private static string ReadAll(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
