/*
 * Wraps one TourEntry of a sequence for display, building a formatted DisplayText and an icon
 * identifier from the entry's kind. A wait entry shows its time divided by 1000 with a fixed image
 * ID. An action entry looks up the action entity and its logical parent in the installation to
 * fill the text, and uses the entity's MediaID as the icon. The lookups fall back to
 * Resource1.Unknown, or to -1 for the media ID, when the installation or entity is missing.
 */
using System;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ImageResources;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class SequenceEntryViewModel : DependencyObject
    {

        public static readonly DependencyProperty IsSelectedProperty =
        DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(SequenceEntryViewModel), new UIPropertyMetadata(false));
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty DisplayTextProperty =
        DependencyProperty.Register(nameof(DisplayText), typeof(string), typeof(SequenceEntryViewModel), new UIPropertyMetadata(""));
        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }


        /// <summary>
        /// Fixed at false with a setter that ignores its value, so a binding that tries to expand
        /// an entry has no effect.
        /// </summary>
        public bool IsExpanded
        {
            get { return false; }
            set { }
        }

        public TourEntry Model { get; private set; }

        public ImageIdentifier ImageIdentifier { get; set; }


        public SequenceEntryViewModel(Guid installationID, TourEntry te)
        {
            Model = te;
            // An entry of neither subtype keeps the default empty DisplayText and a null
            // ImageIdentifier.
            if (te is TourWaitEntry)
            {
                Update(installationID, (TourWaitEntry)te);
            }
            if (te is TourActionEntry)
            {
                Update(installationID, (TourActionEntry)te);
            }
        }

        public void Update(Guid installationID, TourWaitEntry twe)
        {
            // Resource1.SequenceWait supplies the format, and its first placeholder receives Time
            // / 1000.
            DisplayText = string.Format(Resource1.SequenceWait, (twe.Time / 1000));
            ImageIdentifier = new ImageIdentifier(installationID, 11005, 16);
        }

        public void Update(Guid installationID, TourActionEntry tae)
        {
            var text = Resource1.SequenceAction;
            var itemParent = GetTextForEntityParent(installationID, tae.ActionID);
            var item = GetTextForEntity(installationID, tae.ActionID);
            // SequenceAction receives the parent's name as placeholder 0 and the action's name as
            // placeholder 1, so the resource format decides the order shown.
            DisplayText = string.Format(text, itemParent, item);
            ImageIdentifier = new ImageIdentifier(installationID, GetMediaIDForEntity(installationID, tae.ActionID), 16);
        }

        /// <summary>
        /// Returns -1 when the installation or entity cannot be resolved, and that value is passed
        /// on as the icon's media ID.
        /// </summary>
        private long GetMediaIDForEntity(Guid installationID, long entityID)
        {
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
            if (installation == null)
            {
                return -1;
            }

            LightweightEntity entity = installation.EntityAgent.GetLightweightEntity(entityID);

            if (entity != null)
            {
                return entity.MediaID;
            }

            return -1;
        }

        private string GetTextForEntity(Guid installationID, long entityID)
        {
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
            if (installation == null)
            {
                return Resource1.Unknown;
            }

            LightweightEntity entity = installation.EntityAgent.GetLightweightEntity(entityID);

            if (entity != null)
            {
                return entity.LocalizedName;
            }

            return Resource1.Unknown;
        }

        /// <summary>
        /// Resolves the action entity first, then its logical parent. Unknown covers a missing
        /// installation, entity or parent alike.
        /// </summary>
        private string GetTextForEntityParent(Guid installationID, long entityID)
        {

            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
            if (installation == null)
            {
                return Resource1.Unknown;
            }

            LightweightEntity entity = installation.EntityAgent.GetLightweightEntity(entityID);
            if (entity == null)
            {
                return Resource1.Unknown;
            }

            LightweightEntity parentEntity = entity.GetLogicalParent();
            if (parentEntity != null)
            {
                return parentEntity.LocalizedName;
            }

            return Resource1.Unknown;
        }

        public override string ToString()
        {
            // For example "[SequenceEntryViewModel] Name=" followed by the current DisplayText; a
            // subclass shows its own type name.
            return "[" + GetType().Name + "] Name=" + DisplayText;
        }

        public void UpdateModel()
        {
        }
    }

}
