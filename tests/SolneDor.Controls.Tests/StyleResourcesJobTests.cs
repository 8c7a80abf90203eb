using System.Collections;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using NUnit.Framework;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// The client's resource dictionaries, which every dialog (VmsDialog) and many views merge through
    /// ResourceDictionaryExtensions.AddStyleResources before their XAML loads. WPF loads them by pack URI from the
    /// assembly's compiled XAML (its g.resources, a BAML stream under the lower-case path), which Mono reads as well.
    /// </summary>
    public class StyleResourcesJobTests
    {
        [Test]
        public void AddStyleResourcesFindsItsThreeDictionariesWithTheKeysTheCodeLooksUp()
        {
            // The pack URIs ResourceDictionaryExtensions loads (CayugaResources, LoadResources).
            string styles = Baml("SolneDor.Controls", "/SolneDor.Controls;component/StyleResources.xaml");
            string windows = Baml("SolneDor.Controls", "/SolneDor.Controls;component/StyleResourcesWindow.xaml");
            string images = Baml("SolneDor.Controls", "/SolneDor.Controls;component/XamlImageResources.xaml");
            Assert.That(new[] { styles, windows, images }, Has.None.Null);

            // DynamicGridView's range dependent column header; the dialogs' converter.
            StringAssert.Contains("GridViewSortableColumnHeaderDark", styles);
            StringAssert.Contains("BoolToVisibility", styles);
            // The LPR and access control panels' fold button, with the images they name in SolneDor.ImageResources.
            StringAssert.Contains("ArrowDownImage", images);
            StringAssert.Contains("ArrowUpImage", images);
            Assert.IsNotNull(Resource("SolneDor.ImageResources", "/SolneDor.ImageResources;component/Images/Logistics/ArrowDown.png"));
            Assert.IsNotNull(Resource("SolneDor.ImageResources", "/SolneDor.ImageResources;component/Images/Logistics/ArrowUp.png"));
        }

        /// <summary>The compiled XAML a pack URI names, as text (its keys stand in it as written).</summary>
        private static string Baml(string assemblyName, string packUri)
        {
            byte[] baml = Resource(assemblyName, Path.ChangeExtension(packUri, ".baml"));
            return baml == null ? null : Encoding.UTF8.GetString(baml);
        }

        /// <summary>The resource a pack URI names in its assembly's g.resources, or null.</summary>
        private static byte[] Resource(string assemblyName, string packUri)
        {
            string name = packUri.Substring(packUri.IndexOf("component/") + "component/".Length).ToLowerInvariant();
            Assembly assembly = Assembly.Load(assemblyName);
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream(assemblyName + ".g.resources")))
            {
                foreach (DictionaryEntry entry in reader)
                {
                    if ((string)entry.Key == name)
                    {
                        var content = new MemoryStream();
                        ((Stream)entry.Value).CopyTo(content);
                        return content.ToArray();
                    }
                }
            }
            return null;
        }
    }
}
