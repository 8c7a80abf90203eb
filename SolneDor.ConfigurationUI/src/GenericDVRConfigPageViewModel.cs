/*
 * Holds a generic DVR's general settings on top of the host info page: the enabled flag, the
 * display name and the chosen plugin. UpdateViewModel reads these from the runtime entity and
 * splits the plugin suffix off the stored name. UpdateEntity writes them back and appends the
 * suffix again before the base class saves its part. Both methods cast the layer entity to
 * RuntimeGenericDVR, so the page only works with that entity type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class GenericDVRConfigPageViewModel : HostInfoConfigPageViewModel
    {
        #region PROPERTIES

        public string EntityName
        {
            get { return (string)GetValue(EntityNameProperty); }
            set { SetValue(EntityNameProperty, value); }
        }

        public static readonly DependencyProperty EntityNameProperty =
            DependencyProperty.Register("EntityName", typeof(string), typeof(GenericDVRConfigPageViewModel),
                 new UIPropertyMetadata(OnPagePropertyChanged));


        public bool EntityEnabled
        {
            get { return (bool)GetValue(EntityEnabledProperty); }
            set { SetValue(EntityEnabledProperty, value); }
        }

        public static readonly DependencyProperty EntityEnabledProperty =
            DependencyProperty.Register("EntityEnabled", typeof(bool), typeof(GenericDVRConfigPageViewModel),
                 new UIPropertyMetadata(OnPagePropertyChanged));


        /// <summary>
        /// Created once in the constructor; UpdateViewModel only clears and refills it.
        /// </summary>
        public ObservableCollection<GenericDVRPluginInfo> AvailablePlugins { get; protected set; }


        public GenericDVRPluginInfo SelectedPlugin
        {
            get { return (GenericDVRPluginInfo)GetValue(SelectedPluginProperty); }
            set { SetValue(SelectedPluginProperty, value); }
        }

        public static readonly DependencyProperty SelectedPluginProperty =
            DependencyProperty.Register("SelectedPlugin", typeof(GenericDVRPluginInfo), typeof(GenericDVRConfigPageViewModel),
                 new UIPropertyMetadata(OnPagePropertyChanged));


        public int NumMaximumDevices
        {
            get { return (int)GetValue(NumMaximumDevicesProperty); }
            set { SetValue(NumMaximumDevicesProperty, value); }
        }

        /// <summary>
        /// Unlike the name, enabled and plugin properties, the two device counts are registered
        /// without OnPagePropertyChanged, so setting them never goes through that callback.
        /// </summary>
        public static readonly DependencyProperty NumMaximumDevicesProperty =
            DependencyProperty.Register("NumMaximumDevices", typeof(int), typeof(GenericDVRConfigPageViewModel));

        public int NumAvailibleDevices
        {
            get { return (int)GetValue(NumAvailibleDevicesProperty); }
            set { SetValue(NumAvailibleDevicesProperty, value); }
        }

        public static readonly DependencyProperty NumAvailibleDevicesProperty =
            DependencyProperty.Register("NumAvailibleDevices", typeof(int), typeof(GenericDVRConfigPageViewModel));
        #endregion




        #region INITIALIZATION

        public GenericDVRConfigPageViewModel()
        {

            IgnoreModified = true;

            // Common

            PageCaption = Resource1.Common_General;
            AvailablePlugins = new ObservableCollection<GenericDVRPluginInfo>();
            NumAvailibleDevices = 0;
            NumMaximumDevices = 0;

            IgnoreModified = false;
        }


        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {

            // IgnoreModified is forced true for the whole load, whatever the ignoreModified
            // argument is. That argument is only passed on to the base class, and the flag is
            // cleared at the end.
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);
   
            EntityEnabled = LayerHeavyweightEntity.Enabled;

            AvailablePlugins.Clear();

            // Name Lines
            SelectedPlugin = ((RuntimeGenericDVR)LayerHeavyweightEntity).AvailablePlugins.Find(p => p.PluginUUID == ((RuntimeGenericDVR)LayerHeavyweightEntity).SelectedPlugin);

            // SelectedPlugin is the entity's plugin whose UUID matches its stored selection, or
            // null when none matches. When it is null, no suffix is looked for and the full name
            // is shown.
            string extension = "";
            int extensionStartIndex = 0;
            if (SelectedPlugin != null)
            {
                extension = " ( " + SelectedPlugin.ToString() + " )";
                extensionStartIndex = LayerHeavyweightEntity.Name.LastIndexOf(extension);
            }

            // The stored name has the form name plus " ( plugin )". For "Lobby ( PluginA )", the
            // suffix is found at index 5 and EntityName becomes "Lobby". Remove drops everything
            // from that index on. An index of 0 (the name is only the suffix) or -1 (no suffix)
            // keeps the whole name.
            if (extensionStartIndex > 0)
            {
                EntityName = LayerHeavyweightEntity.Name.Remove(extensionStartIndex);
            }
            else
            {
                EntityName = LayerHeavyweightEntity.Name;
            }

            // Adds entries to the list, which is cleared at the start of each update.
            // The plugin named "Stretch" is never offered.
            foreach (GenericDVRPluginInfo plugin in ((RuntimeGenericDVR)LayerHeavyweightEntity).AvailablePlugins)
            {
                if (plugin.PluginName != "Stretch")
                {
                    AvailablePlugins.Add(plugin);
                }
            }



            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {

            // Writing back mirrors UpdateViewModel: the plugin suffix is appended to EntityName,
            // so a later load can strip it again.
            LayerHeavyweightEntity.Enabled = EntityEnabled;

            // Name Line (Check for extension with device name of the plugin)
            // Remove the old appendix and set the new name
            string nameAppendix = "";
            if (SelectedPlugin != null)
            {
                nameAppendix = " ( " + SelectedPlugin.ToString() + " )";
            }
            LayerHeavyweightEntity.Name = EntityName + nameAppendix;


            // With no plugin selected, the entity keeps its previous plugin UUID and its name gets
            // no suffix.
            if (SelectedPlugin != null)
            {
                ((RuntimeGenericDVR)LayerHeavyweightEntity).SelectedPlugin = SelectedPlugin.PluginUUID;
            }

            // The base class's part is written last, after the DVR-specific fields.
            base.UpdateEntity(entityAgent);
        }

        #endregion
    }
}
