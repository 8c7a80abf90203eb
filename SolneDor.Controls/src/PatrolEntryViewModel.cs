/*
 * Wraps a single patrol entry for WPF display, turning it into a localized caption and a 16-pixel
 * image reference. The constructor checks the entry's runtime type and hands it to the matching
 * Update overload. Each overload fills DisplayText and ImageIdentifier. Entity-based entries look
 * up a lightweight entity in the installation given by the caller through the InstallationManager
 * singleton, and fall back to the Unknown text or a media ID of -1 when the entity is missing.
 * IsSelected and DisplayText are dependency properties, so bound views are notified when they
 * change.
 */
using System;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ImageResources;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class PatrolEntryViewModel : DependencyObject
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(PatrolEntryViewModel), new UIPropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Always reports false and ignores assignments, so an entry never shows as expanded.
        /// </summary>
        public bool IsExpanded
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// The wrapped entry, fixed at construction; the group view model collects it when writing
        /// changes back.
        /// </summary>
        public PatrolEntry Model { get; private set; }

        public static readonly DependencyProperty DisplayTextProperty = DependencyProperty.Register(
            "DisplayText", typeof(string), typeof(PatrolEntryViewModel), new UIPropertyMetadata(""));

        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }

        /// <summary>
        /// A plain property without change notification, so a binding sees only the value set
        /// before it first reads.
        /// </summary>
        public ImageIdentifier ImageIdentifier { get; set; }

        /// <summary>
        /// The type checks run in this order and the first match wins. An entry of any other type
        /// keeps an empty DisplayText and an unset ImageIdentifier.
        /// </summary>
        public PatrolEntryViewModel(Guid installationID, PatrolEntry pe)
        {
            Model = pe;
            if (pe is PatrolControlPointEntry)
            {
                Update(installationID, (PatrolControlPointEntry)pe);
            }
            else if (pe is PatrolWaitEntry)
            {
                Update(installationID, (PatrolWaitEntry)pe);
            }
            else if (pe is PatrolActionEntry)
            {
                Update(installationID, (PatrolActionEntry)pe);
            }
            else if (pe is PatrolLayerEntry)
            {
                Update(installationID, (PatrolLayerEntry)pe);
            }
            else if (pe is PatrolLayoutEntry)
            {
                Update(installationID, (PatrolLayoutEntry)pe);
            }
            else if (pe is PatrolCameraEntry)
            {
                Update(installationID, (PatrolCameraEntry)pe);
            }
            else if (pe is PatrolDigitalPresetEntry)
            {
                Update(installationID, (PatrolDigitalPresetEntry)pe);
            }
        }

        public void Update(Guid installationID, PatrolControlPointEntry pe)
        {
            DisplayText = string.Format(Resource1.PatrolControlPoint, pe.Name);
            ImageIdentifier = new ImageIdentifier(installationID, 11006, 16);
        }

        /// <summary>
        /// Time is divided by 1000 before formatting, so a Time of 5000 is shown as 5.
        /// </summary>
        public void Update(Guid installationID, PatrolWaitEntry pe)
        {
            if (pe.UseDefaultTime)
            {
                DisplayText = Resource1.PatrolWaitDefault;
            }
            else
            {
                DisplayText = string.Format(Resource1.PatrolWaitCustom, pe.Time / 1000);
            }
            ImageIdentifier = new ImageIdentifier(installationID, 11005, 16);
        }

        /// <summary>
        /// The format gets two values: the localized name of the action's logical parent, then the
        /// action's own name. Each falls back to the Unknown text on its own.
        /// </summary>
        public void Update(Guid installationID, PatrolActionEntry pe)
        {
            string action = Resource1.PatrolAction;
            string cameraName = GetTextForEntityParent(installationID, pe.ActionID);
            string actionText = GetTextForEntity(installationID, pe.ActionID);
            DisplayText = string.Format(action, cameraName, actionText);
            ImageIdentifier = new ImageIdentifier(installationID, GetMediaIDForEntity(installationID, pe.ActionID), 16);
        }

        public void Update(Guid installationID, PatrolLayerEntry pe)
        {
            DisplayText = GetTextForEntityAndWindow(installationID, pe.LayerID, pe.Window);
            ImageIdentifier = new ImageIdentifier(installationID, GetMediaIDForEntity(installationID, pe.LayerID), 16);
        }

        public void Update(Guid installationID, PatrolLayoutEntry pe)
        {
            DisplayText = GetTextForEntityAndWindow(installationID, pe.LayoutID, pe.Window);
            ImageIdentifier = new ImageIdentifier(installationID, GetMediaIDForEntity(installationID, pe.LayoutID), 16);
        }

        public void Update(Guid installationID, PatrolCameraEntry pe)
        {
            DisplayText = GetTextForEntityAndWindow(installationID, pe.CameraID, pe.Window);
            ImageIdentifier = new ImageIdentifier(installationID, GetMediaIDForEntity(installationID, pe.CameraID), 16);
        }

        public void Update(Guid installationID, PatrolDigitalPresetEntry pe)
        {
            DisplayText = GetTextForEntityAndWindow(installationID, pe.DigitalPresetID, pe.Window);
            ImageIdentifier = new ImageIdentifier(installationID, GetMediaIDForEntity(installationID, pe.DigitalPresetID), 16);
        }

        /// <summary>
        /// Returns -1 when the installation has no entity with this ID, and that value is still
        /// passed to ImageIdentifier.
        /// </summary>
        private long GetMediaIDForEntity(Guid installationID, long entityID)
        {
            LightweightEntity entity = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(entityID);
            if (entity != null)
            {
                return entity.MediaID;
            }
            return -1;
        }

        private string GetTextForEntity(Guid installationID, long entityID)
        {
            LightweightEntity entity = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(entityID);
            if (entity != null)
            {
                return entity.LocalizedName;
            }
            return Resource1.Unknown;
        }

        /// <summary>
        /// Returns the Unknown text when the entity is missing or has no logical parent.
        /// </summary>
        private string GetTextForEntityParent(Guid installationID, long entityID)
        {
            var entity = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(entityID);

            if (entity != null)
            {
                var parent = entity.GetLogicalParent();
                if (parent != null)
                {
                    return parent.LocalizedName;
                }
            }
            return Resource1.Unknown;
        }

        /// <summary>
        /// Window 0 picks the main-window wording. Any other number is shown as given, so window 2
        /// formats the entity name together with 2.
        /// </summary>
        private string GetTextForEntityAndWindow(Guid installationID, long entityID, int window)
        {
            string entity = GetTextForEntity(installationID, entityID);
            if (window == 0)
            {
                return string.Format(Resource1.PatrolShowInMainWindow, entity);
            }
            return string.Format(Resource1.PatrolShowInWindow, entity, window);
        }

        public override string ToString()
        {
            return string.Format("[{0}] Name={1}", GetType().Name, DisplayText);
        }

        /// <summary>
        /// Has no body. The group view model calls it on each entry before reading Model.
        /// </summary>
        public void UpdateModel()
        {
        }
    }
}
