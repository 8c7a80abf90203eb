/*
 * Wraps a HeavyweightEntity for binding. The constructor copies the entity's installation ID, ID,
 * media ID, enabled flag and name into view-model properties, then builds an ImageIdentifier from
 * the copied installation and media IDs with a value of 16. Only Name and ImageIdentifier raise
 * change notifications, through Set; the other values are fixed once construction ends.
 */
using GalaSoft.MvvmLight;
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;
using System;
using System.Windows;

namespace SolneDor.Controls
{
    public class HeavyweightEntityViewModel : ObservableObject
    {
        #region Properties
        public HeavyweightEntity Entity { get; }

        public Guid InstallationID { get; }
        public long ID { get; }
        public long MediaID { get; }
        public bool Enabled { get; }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                Set(ref _name, value);
            }
        }

        private ImageIdentifier _imageIdentifier;
        public ImageIdentifier ImageIdentifier
        {
            get
            {
                return _imageIdentifier;
            }
            set
            {
                Set(ref _imageIdentifier, value);
            }
        }
        #endregion

        public HeavyweightEntityViewModel(HeavyweightEntity entity)
        {
            Entity = entity;

            // A null entity throws here, because Entity is read without a check.
            InstallationID = Entity.InstallationID;
            ID = Entity.ID;
            MediaID = Entity.MediaID;
            Enabled = Entity.Enabled;
            Name = Entity.Name;

            // This uses the copied InstallationID and MediaID, so it must come after those
            // assignments. It is computed only once, here.
            ImageIdentifier = new ImageIdentifier(
                InstallationID,
                MediaID,
                16);
        }
    }
}
