/*
 * Chooses the image shown for one entity on a map and exposes it as a bindable Source plus overlay
 * images. Init must run first: it loads the entity's lightweight form and, when the repository
 * finds one, a corresponding entity. Each UpdateImage call then picks a media ID by entity kind
 * and status. SetMediaIDAndCreateSource turns that ID into an image through the image repository.
 * MediaID always reflects the last choice, while Source keeps the previous image whenever the
 * repository returns none.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;
using System;
using System.Linq;
using Error = SolneDor.Base.Error;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;

namespace SolneDor.Controls.ViewModels.Map
{
    public class EntityImageSourceWrapper : ObservableObject
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IEntityAgent _entityAgent;
        private readonly HeavyweightEntity _originalEntity;
        private readonly IImageSourceRepository _imageRepository;
        private readonly ICorrespondingEntityRepository _correspondingEntityRepository;
        private LightweightEntity _originalLightweightEntity;
        /// <summary>
        /// Stays null unless the repository reports Error.OK, and the image choice treats null as
        /// having no corresponding entity.
        /// </summary>
        private LightweightEntity _correspondingLightweightEntity;

        private ImageSource _source;
        public ImageSource Source
        {
            get => _source;
            private set => Set(ref _source, value);
        }

        private long _mediaID;
        public long MediaID
        {
            get => _mediaID;
            private set => Set(ref _mediaID, value);
        }

        /// <summary>
        /// Extra images layered over Source; only the event interface path fills or clears this
        /// collection.
        /// </summary>
        public ObservableCollection<ImageSource> OverlaySources { get; }

        private bool IsCamera => _entityAgent.IsEqualOrSubtypeOf(EntityType.Camera, _originalEntity.Type);

        /// <summary>
        /// Null repositories are replaced by the default implementations, so callers may pass only
        /// the entity and the agent.
        /// </summary>
        public EntityImageSourceWrapper(HeavyweightEntity entity, IEntityAgent entityAgent,
            ICorrespondingEntityRepository entityRepository = null, IImageSourceRepository imageRepository = null)
        {
            _originalEntity = entity;
            _entityAgent = entityAgent;
            _correspondingEntityRepository = entityRepository ?? new DefaultCorrespondingEntityRepository();
            _imageRepository = imageRepository ?? new DefaultImageSourceRepository();
            OverlaySources  = new ObservableCollection<ImageSource>();
        }

        public void Init()
        {
            LoadLightweightEntities();
        }

        /// <summary>
        /// Init must have run, because the status is read from the lightweight entity loaded there;
        /// otherwise the field is still null.
        /// </summary>
        public void UpdateImage(bool isConfigMode)
        {
            ShowImageWithStatus(_originalLightweightEntity.InheritedStatus, isConfigMode);
        }

        private void LoadLightweightEntities()
        {
            _originalLightweightEntity = _entityAgent.GetLightweightEntity(_originalEntity.ID);

            long correspondingEntityID;
            if (_correspondingEntityRepository.GetCorrespondingEntity(_originalEntity.InstallationID, _originalEntity.ID,
                out correspondingEntityID) == Error.OK)
            {
                _correspondingLightweightEntity = _entityAgent.GetLightweightEntity(correspondingEntityID);
            }
        }

        private void SetMediaIDAndCreateSource(long mediaID)
        {
            // MediaID is assigned before the lookup, so it changes even when no image is found.
            MediaID = mediaID;
            var imgSource = GetImageSource(_originalEntity.InstallationID, MediaID);
            if (imgSource != null)
                Source = imgSource;
        }

        private long GetDefaultMediaIDForCamera()
        {
            var defaultMediaIdForCamera = _originalEntity.MediaID;
            // Only media IDs 53 to 58 are remapped, and any other value is the camera's own. For
            // example, 57 gives 123, 58 gives 124, 55 gives 120 and 60 stays 60.
            if (defaultMediaIdForCamera > 58 || defaultMediaIdForCamera < 53)
                return defaultMediaIdForCamera;

            if (_originalEntity.MediaID == 57)
                return 123;
            if (_originalEntity.MediaID == 58)
                return 124;

            return 120;
        }

        private ImageSource GetImageSource(Guid installationID, long mediaID)
        {
            // The fixed value 64 is passed through for every image.
            return _imageRepository.GetUnscaledImageSource(installationID, mediaID, 64);
        }

        private void ShowImageWithStatus(int status, bool isConfigMode)
        {
            if (_correspondingLightweightEntity != null)
                Log.Debug(nameof(ShowImageWithStatus), "Corresponding != null");

            // Raw type code 2361 is checked before any other rule, so it never reaches the camera
            // or status branches.
            if ((long) _originalEntity.Type == 2361)
            {
                UpdateImageForSiPass();
            }
            else if (_originalEntity.Type == EntityType.EventInterfaceItemOther ||
                     _originalEntity.Type == EntityType.EventInterfaceItemAccessControl)
            {
                UpdateEventInterfaceStatus(isConfigMode);
            }
            else if (IsCamera)
            {
                SetMediaIDAndCreateSource(GetDefaultMediaIDForCamera());
            }
            else
            {
                // A status of zero or below shows the entity's own media. A positive status
                // switches to the corresponding entity's media when there is one and otherwise
                // falls back to the entity's own.
                if (status <= 0)
                {
                    SetMediaIDAndCreateSource(_originalEntity.MediaID);
                }
                else if (_correspondingLightweightEntity != null)
                {
                    SetMediaIDAndCreateSource(_correspondingLightweightEntity.MediaID);
                }
                else
                {
                    SetMediaIDAndCreateSource(_originalEntity.MediaID);
                }
            }
        }

        private void UpdateEventInterfaceStatus(bool isConfigMode)
        {
            //Here we generate also the image for the Eventinterface graphic depended on the current status (alarm or normal)
            var useMediaID = _originalLightweightEntity.MediaID;
            // In config mode, or when the inherited status is not a status state, the entity's own
            // media is used and OverlaySources is left as it was.
            if (!isConfigMode && _originalLightweightEntity.InheritedStatus.IsStatusState())
            {
                // Only children of the alarm contact input unit type count, split by sensor status
                // into alarm and normal.
                var alarmEntities = _originalLightweightEntity.GetLogicalChildren().FindAll(
                    item => item.IsEqualOrSubtypeOf(EntityType.AlarmContactInputUnit) && item.Status == (int) SensorType.Alarm).ToList();
                var normalEntities = _originalLightweightEntity.GetLogicalChildren().FindAll(
                    item => item.IsEqualOrSubtypeOf(EntityType.AlarmContactInputUnit) && item.Status == (int) SensorType.Normal).ToList();

                OverlaySources.Clear();
                // If there is any alarm child, the first one supplies the main image and every
                // normal child becomes an overlay. With no alarms, a single normal child supplies
                // the main image. Zero or several normal children keep the own image, and several
                // become overlays. For example, no alarms and three normal children give the own
                // image plus three overlays.
                if (alarmEntities.Any())
                {
                    useMediaID = alarmEntities.First().MediaID;
                    foreach (var eventCase in normalEntities)
                    {
                        OverlaySources.Add(GetImageSource(_originalEntity.InstallationID, eventCase.MediaID));
                    }
                }
                else
                {
                    if (normalEntities.Count == 1)
                        useMediaID = normalEntities.First().MediaID;
                    else
                    {
                        foreach (var eventCase in normalEntities)
                        {
                            OverlaySources.Add(GetImageSource(_originalEntity.InstallationID, eventCase.MediaID));
                        }
                    }
                }
            }
            SetMediaIDAndCreateSource(useMediaID);
        }

        private void UpdateImageForSiPass()
        {
            // For entities of any other class this method does nothing, and the current image
            // stays.
            var doorSet = _originalEntity as SiPassDoorset;
            if (doorSet != null)
            {
                // Looks up the mapping whose status equals the door set's current status; the
                // first match wins.
                var click =
                    doorSet.GenericStatusBlobIdMappings.Find(
                        item => (int) item.Status == doorSet.Status);
                // Without a match, a negative status gets the fixed media ID 10060. A non-negative
                // one only logs a warning and keeps the previous image.
                if (click != null)
                {
                    SetMediaIDAndCreateSource(click.BlobID);
                }
                else if (doorSet.Status < 0)
                {
                    SetMediaIDAndCreateSource(10060);
                }
                else
                {
                    Log.Warn(nameof(UpdateImageForSiPass),
                        $"No doorState available for state: {doorSet.Status} " +
                        $"for entity with name {_originalEntity.Name} " +
                        $"and ID {_originalEntity.ID}");
                }
            }
        }
    }
}
