/*
 * Exposes four camera-geometry settings of a video-source configuration to a WPF page: camera
 * height, camera angle, chip size and focal length. Each setting is a dependency property holding
 * a MultiConfigViewModel wrapper. UpdateViewModel copies values from VideoSource into the
 * wrappers, creating each wrapper on its first call and refreshing the existing one on later
 * calls. UpdateEntity writes the four values back with GetMultiConfig. VideoSource must be
 * assigned before either method runs, and UpdateViewModel must have run before UpdateEntity, or a
 * wrapper will be null.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using Resource = SolneDor.TextResources.Resource1;

namespace SolneDor.ConfigurationUI
{
    public class VSCameraPhysicsConfigPageViewModel : VSConfigPageViewModel
    {
        /// <summary>
        /// Assigned from outside the class. The two update methods read it without a null check, so
        /// it must be set before they are called.
        /// </summary>
        public IMultiVideoSourceConfiguration VideoSource;

        #region CameraHeight DependencyProperty 
        /// <summary>
        /// Registered with a null default and no change callback, so the property stays null until
        /// the first UpdateViewModel call creates its wrapper. The other three properties follow
        /// the same pattern.
        /// </summary>
        public static readonly DependencyProperty CameraHeightProperty = DependencyProperty.Register("CameraHeight", typeof(MultiConfigViewModel<double>), typeof(VSCameraPhysicsConfigPageViewModel), new UIPropertyMetadata(null, null));
        public MultiConfigViewModel<double> CameraHeight
        {
            get
            {
                return (MultiConfigViewModel<double>)GetValue(CameraHeightProperty);
            }
            set
            {
                SetValue(CameraHeightProperty, value);
            }
        }
        #endregion
        #region CameraAngle DependencyProperty 
        public static readonly DependencyProperty CameraAngleProperty = DependencyProperty.Register("CameraAngle", typeof(MultiConfigViewModel<int>), typeof(VSCameraPhysicsConfigPageViewModel), new UIPropertyMetadata(null, null));
        public MultiConfigViewModel<int> CameraAngle
        {
            get
            {
                return (MultiConfigViewModel<int>)GetValue(CameraAngleProperty);
            }
            set
            {
                SetValue(CameraAngleProperty, value);
            }
        }
        #endregion

        #region ChipSize DependencyProperty 
        public static readonly DependencyProperty ChipSizeProperty = DependencyProperty.Register("ChipSize", typeof(MultiConfigViewModel<string>), typeof(VSCameraPhysicsConfigPageViewModel), new UIPropertyMetadata(null, null));
        public MultiConfigViewModel<string> ChipSize
        {
            get
            {
                return (MultiConfigViewModel<string>)GetValue(ChipSizeProperty);
            }
            set
            {
                SetValue(ChipSizeProperty, value);
            }
        }
        #endregion

        #region FocalLength DependencyProperty 
        public static readonly DependencyProperty FocalLengthProperty = DependencyProperty.Register("FocalLength", typeof(MultiConfigViewModel<double>), typeof(VSCameraPhysicsConfigPageViewModel), new UIPropertyMetadata(null, null));
        public MultiConfigViewModel<double> FocalLength
        {
            get
            {
                return (MultiConfigViewModel<double>)GetValue(FocalLengthProperty);
            }
            set
            {
                SetValue(FocalLengthProperty, value);
            }
        }
        #endregion
        /// <summary>
        /// Sets only the page caption here. The wrappers cannot be built yet because VideoSource is
        /// not assigned at construction time.
        /// </summary>
        public VSCameraPhysicsConfigPageViewModel()
        {
            IgnoreModified = true;

            PageCaption = Resource.CameraPhysicsTitle;

            IgnoreModified = false;
        }

        /// <summary>
        /// The IgnoreModified property is forced to true for the whole load, whatever value the
        /// ignoreModified argument has; that argument is only passed on to the base class.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;
            base.UpdateViewModel(entityAgent, ignoreModified);
            // An existing wrapper is refreshed in place rather than replaced, so the object held
            // by the dependency property stays the same across repeated loads. On the first call
            // the wrapper is built from the value and then immediately updated with that same
            // value.
            if (CameraHeight == null)
            {
                CameraHeight = new MultiConfigViewModel<double>(VideoSource.CameraHeight);
            }
            CameraHeight.UpdateViewModel(VideoSource.CameraHeight);
            // Assigned with = rather than +=, so calling UpdateViewModel repeatedly leaves exactly
            // one handler on each wrapper.
            CameraHeight.ValueChanged = OnMultiConfigValueChanged;

            if (CameraAngle == null)
            {
                CameraAngle = new MultiConfigViewModel<int>(VideoSource.CameraAngle);
            }
            CameraAngle.UpdateViewModel(VideoSource.CameraAngle);
            CameraAngle.ValueChanged = OnMultiConfigValueChanged;

            if (ChipSize == null)
            {
                ChipSize = new MultiConfigViewModel<string>(VideoSource.ChipSize);
            }
            ChipSize.UpdateViewModel(VideoSource.ChipSize);
            ChipSize.ValueChanged = OnMultiConfigValueChanged;

            if (FocalLength == null)
            {
                FocalLength = new MultiConfigViewModel<double>(VideoSource.FocalLength);
            }
            FocalLength.UpdateViewModel(VideoSource.FocalLength);
            FocalLength.ValueChanged = OnMultiConfigValueChanged;
            IgnoreModified = false;
        }

        /// <summary>
        /// Expects every wrapper to be non-null, which only holds after UpdateViewModel has run.
        /// The entityAgent argument is not used here.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            VideoSource.CameraAngle = CameraAngle.GetMultiConfig();
            VideoSource.CameraHeight = CameraHeight.GetMultiConfig();
            VideoSource.ChipSize = ChipSize.GetMultiConfig();
            VideoSource.FocalLength = FocalLength.GetMultiConfig();
        }
    }
}
