/*
 * A WPF window that lets the user pick a plugin folder, optionally fill the form by reading that
 * folder with PluginReader, and then write an XML description of the folder's files and the
 * entered plugin details. Locate fills the folder path, auto-detection fills the form from that
 * path, and signing reads the form and folder to write Manufacturer_PluginName.xml into the same
 * folder. The controls are the only state the handlers share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using SolneDor.Base;
using System.Windows;
using SolneDor.TextResources;
using VcaApiPluginReader;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            this.CopyRightText.Text = SolneDor.TextResources.Resource1.Copyright;
        }

        private void LocateButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();

            var result = dlg.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.FolderPath.Text = dlg.SelectedPath;
            }
        }

        private void SignButton_Click(object sender, RoutedEventArgs e)
        {
            // The XML is written only when manufacturer, plugin name and folder are non-blank and
            // the folder exists; otherwise the click does nothing and shows no message.
            if (!String.IsNullOrWhiteSpace(ManufacturerTextBox.Text) && !String.IsNullOrWhiteSpace(PluginNameTextBox.Text) && !String.IsNullOrWhiteSpace(FolderPath.Text) && Directory.Exists(FolderPath.Text))
            {
                // Only top-level files are listed, so an XML written by an earlier click is listed
                // and described too.
                var fileNames = Directory.GetFiles(FolderPath.Text);
                var files = new List<FileInfo>();

                foreach (string fileName in fileNames)
                {
                    var file = new FileInfo(fileName);
                    files.Add(file);
                }

                var signer = new VcaApiSignedDll();
                signer.SigningDate = DateTime.Now;
                signer.Manufacturer = ManufacturerTextBox.Text;
                signer.PluginName = PluginNameTextBox.Text;
                // Any other combo text, including empty, yields x64.
                if (ArchitectureComboBox.Text.Equals("32 bit"))
                {
                    signer.Architecture = "x86";
                }
                else
                {
                    signer.Architecture = "x64";
                }
                signer.CanLpr = LprCheckBox.IsChecked ?? false;
                signer.CanObjectTracking = ObjectTrackingCheckBox.IsChecked ?? false;
                signer.PluginFilesInfo = files;

                var xmlSerializer = new XmlSerializer(typeof(VcaApiSignedDll));
                // FileMode.Create overwrites an existing file of the same name; the name is built
                // from the raw text box values.
                using (var fileStream = new FileStream(FileUtils.CombinePath(FolderPath.Text, ManufacturerTextBox.Text + "_" + PluginNameTextBox.Text + ".xml"), FileMode.Create))
                {
                    xmlSerializer.Serialize(fileStream, signer);
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Calls to this method are removed from builds where DEBUG is not defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void SetTitle()
        {
            this.Title = "VCA API Signing Tool - Real";
        }

        private void AutoDetection_Click(object sender, RoutedEventArgs e)
        {
            // Only a blank path is rejected here; whether the folder exists is not checked before
            // it is read.
            if (string.IsNullOrWhiteSpace(FolderPath.Text))
            {
                return;
            }

            var reader = new PluginReader(FolderPath.Text);
            var plugin = reader.ReadPlugin();
            PluginNameTextBox.Text = plugin.PluginName;
            // Index 1 is chosen for X64 and 0 for any other architecture.
            ArchitectureComboBox.SelectedIndex = plugin.Architecture == Architecture.X64 ? 1 : 0;
            ManufacturerTextBox.Text = plugin.Manufacturer;
            LprCheckBox.IsChecked = plugin.CanLpr;
            ObjectTrackingCheckBox.IsChecked = plugin.CanObjectTracking;

            MessageBox.Show(this, plugin.StatusMessage,"Status info");
        }
    }
}
