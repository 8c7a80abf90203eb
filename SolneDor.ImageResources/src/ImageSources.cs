/*
 * Loads fixed PNG images that are compiled into the SolneDor.ImageResources assembly and hands
 * them out as shared, frozen WPF ImageSource objects. Each public property reads a private static
 * field. While that field is still null, the property fills it through a Create method, which
 * passes a path relative to the Images folder to CreateImageSourceFromUri, so later reads get the
 * same object back. CreateAll runs the Create methods of the Videoplayer and BVI groups in one
 * pass and overwrites their fields with fresh objects, which lets a caller preload them. The
 * counting images use the same load-on-first-read rule with their paths written inline, and
 * CreateAll leaves them alone.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SolneDor.ImageResources
{
    /// <summary>This class provides static singleton <see cref="ImageSource"/>
    /// objects.
    /// </summary>
    public static class ImageSources
    {
        // fields: ImageSource singleton objects
        private static ImageSource
            InterspaceProperty = null,
            ArchivePlayerRecordOnProperty                      = null,
            PTZUnlockedLockingDisabledProperty                 = null,
            PTZUnlockedLockingEnabledProperty                  = null,
            PTZUnlockedLockingEnabledToggleProperty            = null,
            PTZLockedByOtherClientOverrideDisabledProperty     = null,
            PTZLockedByOtherClientOverrideEnabledProperty      = null,
            PTZLockedByOtherClientOverrideEnabledToggleProperty= null,
            PTZLockedByThisClientProperty                      = null,
            BVIArrowLeftProperty                               = null,
            BVILinkOverviewProperty                            = null,
            BVIArrowRightProperty                              = null,
            BVIArrowUpProperty                                 = null,
            BVIArrowDownProperty                               = null,
            BVIExportSelectedProperty                          = null,
            BVIIconPlayerBackProperty                          = null,
            BVIIconPlayerForwardProperty                       = null,
            BVIResyncTimeProperty                              = null;

        // URIs of resources
        private static string
            InterspaceName = "Videoplayer/abstand_steuerung.png",
            ArchivePlayerRecordOnName = "but_rec_toggle.png",
            PTZUnlockedLockingDisabledName      = "Videoplayer/button_sperre_ungesperrt_gesperrt.png",
            PTZUnlockedLockingEnabledName       = "Videoplayer/button_sperre_ungesperrt.png",
            PTZUnlockedLockingEnabledToggleName = "Videoplayer/button_sperre_ungesperrt_toggle.png",
            PTZLockedByOtherClientOverrideDisabledName      = "Videoplayer/button_sperre_gesperrt.png",
            PTZLockedByOtherClientOverrideEnabledName       = "Videoplayer/button_sperre_gesperrt_klickbar.png",
            PTZLockedByOtherClientOverrideEnabledToggleName = "Videoplayer/button_sperre_gesperrt_toggle2.png",
            PTZLockedByThisClientName                       = "Videoplayer/button_sperre_gesperrt_toggle1.png",
            BVIArrowLeftName = "Logistics/ArrowLeft.png",
            BVILinkOverviewName = "Logistics/Link-Overview.png",
            BVIArrowRightName = "Logistics/ArrowRight.png",
            BVIArrowUpName = "Logistics/ArrowUp.png",
            BVIArrowDownName = "Logistics/ArrowDown.png",
            BVIExportSelectedName = "Logistics/export_16x16_selected.png",
            BVIIconPlayerBackName = "Logistics/icon_player_zurueck.png",
            BVIIconPlayerForwardName = "Logistics/icon_player_vowaerts.png",
            BVIResyncTimeName = "Logistics/resyncTime_16.png";

        #region resources of Videoplayer folder
        /// <summary>Gets the space which lies between the rec buttons and 
        /// PTZ controls.
        /// </summary>
        public static ImageSource Interspace {
            // The first read finds the field null and loads the image. Every later read returns
            // that same frozen object without touching the resource again.
            get {
                // If CreateImageSourceFromUri throws, nothing is assigned and the field stays
                // null, so the next read of Interspace tries the load again.
                if (InterspaceProperty == null)
                { CreateInterspace(); }
                // After the Create call returns normally, the field is non-null, because
                // CreateImageSourceFromUri either returns a new BitmapImage or throws.
                return InterspaceProperty;
            }
        }
        /// <summary>
        /// CreateAll also calls this method, and then it replaces an existing object; code that
        /// already read Interspace keeps its old reference.
        /// </summary>
        private static void CreateInterspace() {
            InterspaceProperty            = CreateImageSourceFromUri(InterspaceName);
        }

        /// <summary>
        /// Gets the Archive player Recording activated
        /// </summary>
        public static ImageSource  ArchivePlayerRecordOn {
            // Follows the same lazy pattern as Interspace.
            get
            {
                // Its path has no folder prefix, so it resolves to the Images root, for example
                // ".../component/Images/but_rec_toggle.png".
                if (ArchivePlayerRecordOnProperty == null)
                { CreateArchivePlayerRecordOn(); }
                return ArchivePlayerRecordOnProperty;
            }
        }
        /// <summary>
        /// CreateAll does not call this method, so this image is loaded only on the first read of
        /// ArchivePlayerRecordOn.
        /// </summary>
        private static void CreateArchivePlayerRecordOn()
        {
            ArchivePlayerRecordOnProperty = CreateImageSourceFromUri(ArchivePlayerRecordOnName);
        }
        /// <summary>Gets the state frame between the two lock/unlock buttons, 
        /// preceded by two other frames.
        /// </summary>
        public static ImageSource PTZUnlockedLockingDisabled {
            // The eight PTZ lock properties from here down each pair one field with one fixed file
            // name declared in the string fields above, all inside the Videoplayer folder.
            get {
                if (PTZUnlockedLockingDisabledProperty == null)
                { CreatePTZUnlockedLockingDisabled(); }
                return PTZUnlockedLockingDisabledProperty;
            }
        }
        /// <summary>
        /// Called both by the getter on first read and by CreateAll; the second caller overwrites
        /// whatever the first stored.
        /// </summary>
        private static void CreatePTZUnlockedLockingDisabled() {
            PTZUnlockedLockingDisabledProperty 
                                          = CreateImageSourceFromUri(PTZUnlockedLockingDisabledName);
        }

        /// <summary>Gets the enabled state of the unlock button.
        /// </summary>
        public static ImageSource PTZUnlockedLockingEnabled {
            get {
                if (PTZUnlockedLockingEnabledProperty == null)
                { CreatePTZUnlockedLockingEnabled(); }
                return PTZUnlockedLockingEnabledProperty;
            }
        }
        private static void CreatePTZUnlockedLockingEnabled() {
            PTZUnlockedLockingEnabledProperty         = CreateImageSourceFromUri(PTZUnlockedLockingEnabledName);
        }

        /// <summary>Gets the switch state of the unlock button.
        /// </summary>
        public static ImageSource PTZUnlockedLockingEnabledToggle {
            // Like the other getters, this returns null only if the field was never filled and the
            // load throws, and in that case the exception reaches the caller instead.
            get {
                if (PTZUnlockedLockingEnabledToggleProperty == null)
                { CreatePTZUnlockedLockingEnabledToggle(); }
                return PTZUnlockedLockingEnabledToggleProperty;
            }
        }
        private static void CreatePTZUnlockedLockingEnabledToggle() {
            PTZUnlockedLockingEnabledToggleProperty   = CreateImageSourceFromUri(PTZUnlockedLockingEnabledToggleName);
        }

        /// <summary>Gets the disabled state of the lock button.
        /// </summary>
        public static ImageSource PTZLockedByOtherClientOverrideDisabled {
            get {
                if (PTZLockedByOtherClientOverrideDisabledProperty == null)
                { CreatePTZLockedByOtherClientOverrideDisabled(); }
                return PTZLockedByOtherClientOverrideDisabledProperty;
            }
        }
        private static void CreatePTZLockedByOtherClientOverrideDisabled() {
            PTZLockedByOtherClientOverrideDisabledProperty      
                                         = CreateImageSourceFromUri(PTZLockedByOtherClientOverrideDisabledName);
        }

        /// <summary>Gets the enabled state of the lock button.
        /// </summary>
        public static ImageSource PTZLockedByOtherClientOverrideEnabled {
            get {
                if (PTZLockedByOtherClientOverrideEnabledProperty == null)
                { CreatePTZLockedByOtherClientOverrideEnabled(); }
                return PTZLockedByOtherClientOverrideEnabledProperty;
            }
        }
        private static void CreatePTZLockedByOtherClientOverrideEnabled() {
            PTZLockedByOtherClientOverrideEnabledProperty
                                         = CreateImageSourceFromUri(PTZLockedByOtherClientOverrideEnabledName);
        }

        /// <summary>Gets the switch state of the lock button when locked by 
        /// another client.
        /// </summary>
        public static ImageSource PTZLockedByOtherClientOverrideEnabledToggle {
            // Reads PTZLockedByOtherClientOverrideEnabledToggleName, whose file name differs from
            // PTZLockedByThisClientName only in its final digit, so swapping these two names swaps
            // the images shown.
            get {
                if (PTZLockedByOtherClientOverrideEnabledToggleProperty == null)
                { CreatePTZLockedByOtherClientOverrideEnabledToggle(); }
                return PTZLockedByOtherClientOverrideEnabledToggleProperty;
            }
        }
        private static void CreatePTZLockedByOtherClientOverrideEnabledToggle() {
            PTZLockedByOtherClientOverrideEnabledToggleProperty 
                                         = CreateImageSourceFromUri(PTZLockedByOtherClientOverrideEnabledToggleName);
        }

        /// <summary>Gets the switch state of the lock button when locked by 
        /// this client itself.
        /// </summary>
        public static ImageSource PTZLockedByThisClient {
            get {
                if (PTZLockedByThisClientProperty == null)
                { CreatePTZLockedByThisClient(); }
                return PTZLockedByThisClientProperty;
            }
        }
        private static void CreatePTZLockedByThisClient() {
            PTZLockedByThisClientProperty         = CreateImageSourceFromUri(PTZLockedByThisClientName);
        }
        #endregion resources of Videoplayer folder

        #region resources of BVI folder
        /// <summary>Gets an ImageSource for the left arrow.
        /// </summary>
        public static ImageSource BVIArrowLeft {
            // The BVI properties resolve to files under the Logistics folder, for example
            // "Logistics/ArrowLeft.png" becomes ".../component/Images/Logistics/ArrowLeft.png".
            get {
                if (BVIArrowLeftProperty == null)
                { CreateBVIArrowLeft(); }
                return BVIArrowLeftProperty;
            }
        }
        private static void CreateBVIArrowLeft() {
            BVIArrowLeftProperty = CreateImageSourceFromUri(BVIArrowLeftName);
        }

        /// <summary>Gets an ImageSource for the link overview image.
        /// </summary>
        public static ImageSource BVILinkOverview {
            // Uses the same null check, create, return sequence as the arrow properties; no BVI
            // getter depends on another having been read first.
            get {
                if (BVILinkOverviewProperty == null)
                { CreateBVILinkOverview(); }
                return BVILinkOverviewProperty;
            }
        }
        private static void CreateBVILinkOverview() {
            BVILinkOverviewProperty = CreateImageSourceFromUri(BVILinkOverviewName);
        }

        /// <summary>Gets an ImageSource for the right arrow.
        /// </summary>
        public static ImageSource BVIArrowRight {
            get {
                if (BVIArrowRightProperty == null)
                { CreateBVIArrowRight(); }
                return BVIArrowRightProperty;
            }
        }
        private static void CreateBVIArrowRight() {
            BVIArrowRightProperty = CreateImageSourceFromUri(BVIArrowRightName);
        }

        /// <summary>Gets an ImageSource for the up arrow.
        /// </summary>
        public static ImageSource BVIArrowUp {
            get {
                if (BVIArrowUpProperty == null)
                { CreateBVIArrowUp(); }
                return BVIArrowUpProperty;
            }
        }
        private static void CreateBVIArrowUp() {
            BVIArrowUpProperty = CreateImageSourceFromUri(BVIArrowUpName);
        }

        /// <summary>Gets an ImageSource for the down arrow.
        /// </summary>
        public static ImageSource BVIArrowDown {
            get {
                if (BVIArrowDownProperty == null)
                { CreateBVIArrowDown(); }
                return BVIArrowDownProperty;
            }
        }
        private static void CreateBVIArrowDown() {
            BVIArrowDownProperty = CreateImageSourceFromUri(BVIArrowDownName);
        }

        /// <summary>Gets an ImageSource for the export selected image.
        /// </summary>
        public static ImageSource BVIExportSelected {
            // Reading this property loads only the export image; the other Logistics images stay
            // unloaded until their own properties are read or CreateAll runs.
            get {
                if(BVIExportSelectedProperty == null)
                { CreateBVIExportSelected(); }
                return BVIExportSelectedProperty;
            }
        }
        private static void CreateBVIExportSelected() {
            BVIExportSelectedProperty = CreateImageSourceFromUri(BVIExportSelectedName);
        }

        /// <summary>Gets an ImageSource for the icon player back image.
        /// </summary>
        public static ImageSource BVIIconPlayerBack {
            get {
                if(BVIIconPlayerBackProperty == null)
                { CreateBVIIconPlayerBack(); }
                return BVIIconPlayerBackProperty;
            }
        }
        private static void CreateBVIIconPlayerBack() {
            BVIIconPlayerBackProperty = CreateImageSourceFromUri(BVIIconPlayerBackName);
        }

        /// <summary>Gets an ImageSource for the icon player forward image.
        /// </summary>
        public static ImageSource BVIIconPlayerForward {
            // Each BVI field is loaded independently, so a failing file affects only the property
            // that reads it.
            get {
                if (BVIIconPlayerForwardProperty == null)
                { CreateBVIIconPlayerForward(); }
                return BVIIconPlayerForwardProperty;
            }
        }
        private static void CreateBVIIconPlayerForward() {
            BVIIconPlayerForwardProperty = CreateImageSourceFromUri(BVIIconPlayerForwardName);
        }

        /// <summary>Gets an ImageSource for the resync time image.
        /// </summary>
        public static ImageSource BVIResyncTime {
            // Last of the properties that CreateAll preloads; the counting group below is excluded
            // from it.
            get {
                if (BVIResyncTimeProperty == null)
                { CreateBVIResyncTime(); }
                return BVIResyncTimeProperty;
            }
        }
        private static void CreateBVIResyncTime() {
            BVIResyncTimeProperty = CreateImageSourceFromUri(BVIResyncTimeName);
        }
        #endregion resources of BVI folder

        #region counting images
        /// <summary>
        /// As static reference fields, these start null and are filled only through the ??=
        /// expressions below.
        /// </summary>
        private static ImageSource CountingAndProperty, CountingBlankProperty, CountingMinusProperty,
            CountingMultiProperty, CountingPlusProperty;

        /// <summary>Gets the images of the complex counting scenario editor, created on first use.
        /// </summary>
        public static ImageSource CountingAnd => CountingAndProperty ??= CreateImageSourceFromUri("counting_and.png");
        /// <summary>
        /// The ??= operator assigns only while the field is null, which gives the same first-read
        /// loading as the explicit getters above.
        /// </summary>
        public static ImageSource CountingBlank => CountingBlankProperty ??= CreateImageSourceFromUri("counting_blank.png");
        /// <summary>
        /// As with CountingAnd, the first read stores the loaded image and later reads reuse it;
        /// the path sits at the Images root, giving ".../component/Images/counting_minus.png".
        /// </summary>
        public static ImageSource CountingMinus => CountingMinusProperty ??= CreateImageSourceFromUri("counting_minus.png");
        /// <summary>
        /// A load that throws leaves the field null, so the next read retries, as with the explicit
        /// getters.
        /// </summary>
        public static ImageSource CountingMulti => CountingMultiProperty ??= CreateImageSourceFromUri("counting_multi.png");
        /// <summary>
        /// CreateAll never refreshes these five fields, so they keep the object from their first
        /// read for the life of the process.
        /// </summary>
        public static ImageSource CountingPlus => CountingPlusProperty ??= CreateImageSourceFromUri("counting_plus.png");
        #endregion counting images

        /// <summary>Creates the ImageSource objects of the Videoplayer and
        /// BVI folders, replacing any objects created before.
        /// </summary>
        public static void CreateAll()
        {
            // The Create methods do not depend on one another. If one throws, the ones after it do
            // not run, while the fields assigned earlier in this list keep their new objects.
            CreateInterspace();
            CreatePTZUnlockedLockingDisabled();
            CreatePTZUnlockedLockingEnabled();
            CreatePTZUnlockedLockingEnabledToggle();
            CreatePTZLockedByOtherClientOverrideDisabled();
            CreatePTZLockedByOtherClientOverrideEnabled();
            CreatePTZLockedByOtherClientOverrideEnabledToggle();
            CreatePTZLockedByThisClient();
            // This call order differs from the field declaration order; nothing relies on either
            // order.
            CreateBVILinkOverview();
            CreateBVIArrowLeft();
            CreateBVIArrowRight();
            CreateBVIArrowUp();
            CreateBVIArrowDown();
            CreateBVIExportSelected();
            CreateBVIIconPlayerBack();
            CreateBVIIconPlayerForward();
            // ArchivePlayerRecordOn and the counting images are not listed here and still load
            // lazily.
            CreateBVIResyncTime();
        }

        /// <summary>
        /// The uri is relative to the Images folder of the SolneDor.ImageResources assembly, for
        /// example "Logistics/ArrowUp.png" becomes ".../component/Images/Logistics/ArrowUp.png".
        /// </summary>
        private static ImageSource CreateImageSourceFromUri(string uri) {
            // The pack URI names the assembly followed by ";component", so the image is read from
            // the resources compiled into SolneDor.ImageResources, not from a loose file on disk.
            var uriFull = "pack://application:,,,/SolneDor.ImageResources;component/Images/" + uri;
            var bi = new BitmapImage();
            // BitmapImage takes property values only between BeginInit and EndInit; UriSource and
            // CacheOption are set in that window.
            bi.BeginInit();
            // OnLoad decodes the whole image during EndInit and keeps the pixels in memory, so no
            // resource stream stays open and a bad or missing file surfaces here rather than at
            // first render.
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.UriSource = new Uri(uriFull);
            bi.EndInit();
            // Freeze makes the bitmap read-only. That lets the one cached instance be shared by
            // many elements and read from any thread, but it cannot be changed afterwards.
            bi.Freeze();
            // Returned as a new object on every call; the lazy getters and the ??= expressions are
            // what keep one shared instance per image.
            return bi;
        }
    }
}
