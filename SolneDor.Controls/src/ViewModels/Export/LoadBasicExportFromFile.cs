/*
 * Lets the user pick an export configuration file and deserializes its text into an IBasicExport.
 * It returns null when the dialog is cancelled or the content can't be read, and in the second
 * case it shows a message first.
 */
using System;
using System.IO;
using DevExpress.Xpf.Core.Native;
using Microsoft.Win32;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Export.Advanced.Serializer;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.Export
{
    public class LoadBasicExportFromFile : IFactory<IBasicExport>
    {
        private readonly IDialogService _dialogService;

        public LoadBasicExportFromFile(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }
        public IBasicExport Create()
        {
            IBasicExport exportSettings = null;

            string exportFiles = Lanratra.Export.Advanced.UI.Strings.TextResources.strAdvExportConfigExportFiles;
            string allFiles = Lanratra.Export.Advanced.UI.Strings.TextResources.strAdvExportAllFiles;
            string qecExt = ".qec";

            // The filter lists .qec files first and preselects them, with an all-files entry
            // second; DefaultExt is the extension without its leading dot.
            var fileDialog = new OpenFileDialog
            {
                Title = Resource1.ExportDesignerLoadConfiguration,
                Filter = exportFiles + " (" + qecExt + ")|*" + qecExt + "|" + allFiles + " (*.*)|*.*",
                FilterIndex = 1,
                FileName = "export",
                DefaultExt = qecExt.Substring(1)
            };

            bool? dialogResult = fileDialog.ShowDialog();
            // ShowDialog gives null or false when no file was chosen; both leave exportSettings
            // null.
            if (dialogResult != null && dialogResult.Value)
            {
                using (Stream stream = fileDialog.OpenFile())
                {
                    // A read or deserialization failure is shown and swallowed, so the caller only
                    // sees null; the using block disposes the stream either way.
                    try
                    {
                        string xmlContent = stream.ReadString();
                        exportSettings = Serializer.Default(true).Deserialize<IBasicExport>(xmlContent);
                    }
                    catch (Exception)
                    {
                        _dialogService.ShowInfo(
                            Resource1.ExportDesignerLoadConfigurationFailed,
                            Resource1.ExportDesignerLoadConfigurationWrongFormat);
                    }
                }
            }
            return exportSettings;
        }
    }
}
