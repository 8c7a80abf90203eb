using System;
using System.IO;
using NUnit.Framework;
using SolneDor.DataAccess;
using SolneDor.DataAccess.ImageExport;

namespace SolneDor.DataAccess.Tests
{
    /// <summary>
    /// The signed image export: written with Exporter, read with Importer as the viewer does.
    /// </summary>
    public class ImageExportTests
    {
        private string _file;

        [SetUp]
        public void Export()
        {
            _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".spt");
            var exporter = Exporter.Create();
            exporter.OpenFile(_file, "pass", "Gate");
            exporter.AddImageData(new byte[] { 1, 2, 3 }, "first", new DateTime(2024, 1, 1), 0);
            exporter.AddImageData(new byte[] { 4, 5 }, "second", new DateTime(2024, 1, 1), 40);
            exporter.AddText("alarm", new DateTime(2024, 1, 1), 0, 40);
            exporter.CloseFile();
        }

        [TearDown]
        public void Delete() => File.Delete(_file);

        [Test]
        public void AnExportedImageIsReadBack()
        {
            Assert.IsTrue(Importer.IsFileValid(_file));
            var import = Importer.Create(_file);
            Assert.AreEqual("Gate", import.Alias);
            Assert.IsTrue(import.SetPass("pass"));
            ImageMetaData image = null;
            Assert.IsTrue(import.GetNext(1, ref image));
            Assert.AreEqual("second", image.Name);
            CollectionAssert.AreEqual(new byte[] { 4, 5 }, image.Data);
            Assert.AreEqual("alarm", import.GetTextMetaData(20)[0].Text);
        }

        [Test]
        public void ATamperedFileOrAWrongPasswordIsRefused()
        {
            Assert.IsFalse(Importer.Create(_file).SetPass("other"));

            var bytes = File.ReadAllBytes(_file);
            var name = System.Text.Encoding.UTF8.GetBytes("Gate");
            var at = IndexOf(bytes, name);
            bytes[at] = (byte)'K';
            File.WriteAllBytes(_file, bytes);
            Assert.IsFalse(Importer.Create(_file).SetPass("pass"));

            bytes[0] = 0x01;
            File.WriteAllBytes(_file, bytes);
            Assert.IsNull(Importer.Create(_file));
        }

        private static int IndexOf(byte[] data, byte[] part)
        {
            for (var i = 0; i <= data.Length - part.Length; i++)
            {
                var match = true;
                for (var j = 0; j < part.Length && match; j++)
                {
                    match = data[i + j] == part[j];
                }
                if (match)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
