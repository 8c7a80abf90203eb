/*
 * Merges the privacy-masking and record-on-motion settings of one or more selected video sources
 * into single values for the configuration UI, and writes edited values back to them. Privacy
 * properties do not touch the entities directly: they work on _privacyMaskCache, which holds
 * copies of each source's newest mask at the same index as VideoSources. InitNewestPrivacyMasks
 * must fill that cache before any privacy getter runs, and StorePrivacyMasks moves changed copies
 * into each source's mask history and then refreshes the cache. Most getters take the first
 * source's value and return a fixed default flagged IsUndefined as soon as another source differs.
 * Setters write only when the incoming value is available, defined and marked ChangeOnMultiConfig.
 */
namespace SolneDor.ConfigurationUI.ViewModels.Video
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Runtime.InteropServices;
    using global::System.Windows.Media.Imaging;
    using global::System.Xml.Linq;

    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.TextResources;
    using Xceed.Wpf.Toolkit;

    using ImageSource = global::System.Windows.Media.ImageSource;
    using MediaColor = global::System.Windows.Media.Color;
    using MediaColors = global::System.Windows.Media.Colors;

    /// <summary>
    /// Class to configure one or more VideoSources at once.
    /// </summary>
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, IMultiVideoSourceConfiguration
    {
        #region Public accessible VS config properties

        /// <summary>
        /// Gets and sets the reference image for the office mode.
        /// Attention: it is only available for one configured VS.
        /// </summary>
        public MultiConfigEx<ImageSource> PrivacyMaskingOfficeModeReferenceImage
        {
            get
            {
                // Starts out unavailable with a null image, and stays so when several sources are
                // selected, because a reference image is only offered for exactly one source.
                MultiConfigEx<ImageSource> multiConf = new MultiConfigEx<ImageSource>(IsMultiConfig, false, null);

                if (this.VideoSources.Count == 1)
                {
                    // Reads the cached copy, so the returned image reflects unsaved edits rather
                    // than the stored history.
                    VsPrivacyMask mask = _privacyMaskCache[0];
                    if (mask != null && mask.ReferenceImage != null && mask.ReferenceImage.Length > 0)
                    {
                        // The stored bytes are JPEG data, as the setter produces them, so they are
                        // decoded with the JPEG decoder and only the first frame is used.
                        MemoryStream byteStream = new MemoryStream(mask.ReferenceImage);
                        JpegBitmapDecoder decoder = new JpegBitmapDecoder(byteStream, BitmapCreateOptions.None, BitmapCacheOption.Default);

                        // The image counts as available as soon as bytes exist, even if decoding
                        // yields no frame, so the UI still offers the field.
                        multiConf.IsAvailable = true;
                        BitmapFrame frame = decoder.Frames[0];
                        if (frame != null)
                        {
                            // Freezing makes the frame read-only, which in WPF lets it be shared
                            // across threads and bound without further change tracking.
                            frame.Freeze();
                            multiConf.Value = frame;
                        }
                    }
                    else
                    {
                        // A missing mask or an empty byte array still marks the field available,
                        // with a null image, so a single source with no reference image can get
                        // one.
                        multiConf.IsAvailable = true;
                        multiConf.Value = null;
                    }
                }

                return multiConf;
            }

            set
            {

                // Unlike the getter, the setter does not check the source count and always
                // addresses index 0.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // Index 0 is the only source considered here, matching the getter's
                    // single-source rule.
                    VsPrivacyMask mask = _privacyMaskCache[0];
                    byte[] referenceImage = null;
                    // Any value that is not a BitmapSource, including null, leaves referenceImage
                    // null and so clears the stored image.
                    if (value.Value is BitmapSource)
                    {
                        BitmapSource bitmap = value.Value as BitmapSource;
                        JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(bitmap));
                        // Quality 100 is the top of the encoder's 1 to 100 scale, keeping the
                        // re-encoded reference as close as JPEG allows to the captured bitmap.
                        encoder.QualityLevel = 100;
                        using (MemoryStream stream = new MemoryStream())
                        {
                            encoder.Save(stream);
                            referenceImage = stream.ToArray();
                            stream.Close();
                        }
                    }

                    // An existing cached mask gets the bytes in place and is saved later by
                    // StorePrivacyMasks.
                    if (mask != null)
                    {
                            mask.ReferenceImage = referenceImage;
                    }
                    else
                    {
                        // With no cached mask the new mask goes straight into the entity's history
                        // list, not into the cache, so it skips the validity dating that
                        // StorePrivacyMasks applies.
                        VsPrivacyMask newMask = new VsPrivacyMask();
                        newMask.ReferenceImage = referenceImage;
                        this.VideoSources[0].PrivacyMasks.Add(newMask);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether the privacy should be enabled.
        /// </summary>
        public MultiConfigEx<bool> EnablePrivacyMasking
        {
            get
            {
                // The first source's flag seeds the merged value, and a missing mask counts as
                // disabled.
                VsPrivacyMask mask = _privacyMaskCache[0];
                bool maskEnabled = false;
                if (mask != null)
                {
                    maskEnabled = mask.Enabled;
                }

                // Enabled is the seed here; the loop below revisits index 0, which always matches
                // itself.
                MultiConfigEx<bool> multiConf = new MultiConfigEx<bool>(this.IsMultiConfig, true, maskEnabled);

                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    // Unlike most getters here, a null mask is not special-cased: it is compared
                    // as false. For example, sources with enabled, disabled and enabled masks stop
                    // at index 1 and return false flagged undefined.
                    mask = _privacyMaskCache[i];
                    maskEnabled = false;
                    if (mask != null)
                    {
                        maskEnabled = mask.Enabled;
                    }

                    if (maskEnabled != multiConf.Value)
                    {
                        multiConf.Value = false;
                        multiConf.IsUndefined = true;
                        return multiConf;
                    }
                }

                return multiConf;
            }

            set
            {
                // Sources whose cache entry is null are skipped, so they stay without a mask even
                // when the user enables masking.
                foreach (VsPrivacyMask mask in _privacyMaskCache)
                {
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        mask.Enabled = value.Value;
                    }
                }
            }
        }

        /// <summary>
        ///  Gets or sets value indicating whether the static object privacy mode box should be show enabled.
        /// </summary>
        public MultiConfigEx<bool> EnableStaticObjectsMode
        {
            get
            {
                // The stationary bit of the first mask seeds the merged value; a missing first
                // mask seeds false.
                VsPrivacyMask mask = _privacyMaskCache[0];
                MultiConfigEx<bool> multiConf = new MultiConfigEx<bool>(this.IsMultiConfig, true, false);
                if ((mask != null) && ((mask.Mode & PrivacyMaskMode.PRIVACY_STATIONARY) == PrivacyMaskMode.PRIVACY_STATIONARY))
                {
                    multiConf.Value = true;
                }

                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    mask = _privacyMaskCache[i];

                    bool isEnabled = false;
                    if (mask != null)
                    {
                        if ((mask.Mode & PrivacyMaskMode.PRIVACY_STATIONARY) == PrivacyMaskMode.PRIVACY_STATIONARY)
                        {
                            isEnabled = true;
                        }

                        // For example, stationary, stationary and plain masks stop at index 2 and
                        // return false flagged undefined.
                        if (isEnabled != multiConf.Value)
                        {
                            multiConf.Value = false;
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                    else if (multiConf.Value)
                    {
                        // A source without a mask only breaks agreement when the seed is true,
                        // because "no mask" reads as "stationary off".
                        multiConf.Value = false;
                        multiConf.IsUndefined = true;
                        return multiConf;
                    }
                }

                return multiConf;
            }

            set
            {
                foreach (VsPrivacyMask mask in _privacyMaskCache)
                {
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        if (value.Value)
                        {
                            // Enabling only ORs in the stationary bit, so any scrambling or office
                            // bit already present stays set.
                            mask.Mode |= PrivacyMaskMode.PRIVACY_STATIONARY;
                        }
                        else
                        {
                            // Disabling rebuilds the mode from scratch, keeping only the
                            // scrambling and office bits, so the stationary bit and any other bits
                            // are cleared.
                            PrivacyMaskMode newMode = 0;
                            if ((mask.Mode & PrivacyMaskMode.PRIVACY_TRANCE) == PrivacyMaskMode.PRIVACY_TRANCE)
                            {
                                newMode |= PrivacyMaskMode.PRIVACY_TRANCE;
                            }

                            if ((mask.Mode & PrivacyMaskMode.PRIVACY_OFFICE) == PrivacyMaskMode.PRIVACY_OFFICE)
                            {
                                newMode |= PrivacyMaskMode.PRIVACY_OFFICE;
                            }

                            mask.Mode = newMode;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  Gets or sets value indicating whether the Trance privacy mode box should be show enabled.
        /// </summary>
        public MultiConfigEx<bool> EnableScramblingMode
        {
            get
            {
                // Scrambling counts as on when either the scrambling bit or the office bit is set,
                // so a mask in office mode also reports scrambling.
                VsPrivacyMask mask = _privacyMaskCache[0];
                MultiConfigEx<bool> multiConf = new MultiConfigEx<bool>(this.IsMultiConfig, true, false);
                if (mask != null)
                {
                    if (((mask.Mode & PrivacyMaskMode.PRIVACY_TRANCE) == PrivacyMaskMode.PRIVACY_TRANCE) ||
                        ((mask.Mode & PrivacyMaskMode.PRIVACY_OFFICE) == PrivacyMaskMode.PRIVACY_OFFICE))
                    {
                        multiConf.Value = true;
                    }
                }

                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    mask = _privacyMaskCache[i];

                    if (mask != null)
                    {
                        // The same either-bit test is applied to every source; a mask with only
                        // the office bit agrees with one with only the scrambling bit.
                        PrivacyMaskMode currentMode = mask.Mode;
                        if ((((currentMode & PrivacyMaskMode.PRIVACY_TRANCE) == PrivacyMaskMode.PRIVACY_TRANCE) ||
                            ((currentMode & PrivacyMaskMode.PRIVACY_OFFICE) == PrivacyMaskMode.PRIVACY_OFFICE)) != multiConf.Value)
                        {
                            multiConf.Value = false;
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                    else if (multiConf.Value)
                    {
                        // As for the stationary mode, a source without a mask only conflicts when
                        // the merged value is already true.
                        multiConf.Value = false;
                        multiConf.IsUndefined = true;
                        return multiConf;
                    }
                }

                return multiConf;
            }

            set
            {
                foreach (VsPrivacyMask mask in _privacyMaskCache)
                {
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        if (value.Value)
                        {
                            // Enabling adds the scrambling bit and leaves an office bit in place,
                            // so a mask may then carry both bits.
                            mask.Mode |= PrivacyMaskMode.PRIVACY_TRANCE;
                        }
                        else
                        {
                            // Disabling keeps only the stationary bit, clearing both the
                            // scrambling and the office bit, since the getter treats either as
                            // scrambling being on.
                            PrivacyMaskMode newMode = 0;
                            if ((mask.Mode & PrivacyMaskMode.PRIVACY_STATIONARY) == PrivacyMaskMode.PRIVACY_STATIONARY)
                            {
                                newMode |= PrivacyMaskMode.PRIVACY_STATIONARY;
                            }

                            mask.Mode = newMode;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the moving objects mode should be on.
        /// </summary>
        public MultiConfigEx<bool> EnableMovingObjects
        {
            get
            {
                // Moving-object masking is read from the scrambling bit alone; the office bit does
                // not count here, unlike in EnableScramblingMode.
                VsPrivacyMask mask = _privacyMaskCache[0];
                MultiConfigEx<bool> multiConf = new MultiConfigEx<bool>(this.IsMultiConfig, true, false);
                if ((mask != null) && ((mask.Mode & PrivacyMaskMode.PRIVACY_TRANCE) == PrivacyMaskMode.PRIVACY_TRANCE))
                {
                    multiConf.Value = true;
                }

                // The seed is copied into isEnabled so every mask is compared with the first
                // mask's state.
                bool isEnabled = multiConf.Value;

                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    mask = _privacyMaskCache[i];

                    if (mask != null)
                    {
                        // For example, masks with the scrambling bit and with only the office bit
                        // disagree here, while EnableScramblingMode reports both as on.
                        PrivacyMaskMode currentMode = mask.Mode;
                        bool currentEnabled = (currentMode & PrivacyMaskMode.PRIVACY_TRANCE) == PrivacyMaskMode.PRIVACY_TRANCE;

                        if (isEnabled != currentEnabled)
                        {
                            multiConf.Value = false;
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                    else if (multiConf.Value)
                    {
                        multiConf.Value = false;
                        multiConf.IsUndefined = true;
                        return multiConf;
                    }
                }

                return multiConf;
            }

            set
            {
                foreach (VsPrivacyMask mask in _privacyMaskCache)
                {
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        if (value.Value)
                        {
                            // Enabling rebuilds the mode: the stationary bit is kept and the
                            // office bit is dropped.
                            PrivacyMaskMode newMode = 0;
                            if ((mask.Mode & PrivacyMaskMode.PRIVACY_STATIONARY) == PrivacyMaskMode.PRIVACY_STATIONARY)
                            {
                                newMode |= PrivacyMaskMode.PRIVACY_STATIONARY;
                            }

                            // The scrambling bit is added only when the merged
                            // EnableScramblingMode reads true. That getter re-reads every cached
                            // mask, including ones this loop has already rewritten. For a single
                            // mask in office mode it reads true, so the mode becomes the
                            // scrambling bit; for a mask with no bit set it reads false, so the
                            // mode stays empty apart from the stationary bit.
                            if (this.EnableScramblingMode.Value)
                            {
                                newMode |= PrivacyMaskMode.PRIVACY_TRANCE;
                            }

                            mask.Mode = newMode;
                        }
                        else
                        {
                            // Disabling keeps the stationary bit and turns a scrambling bit into
                            // the office bit. For example, stationary plus scrambling becomes
                            // stationary plus office.
                            PrivacyMaskMode newMode = 0;
                            if ((mask.Mode & PrivacyMaskMode.PRIVACY_STATIONARY) == PrivacyMaskMode.PRIVACY_STATIONARY)
                            {
                                newMode |= PrivacyMaskMode.PRIVACY_STATIONARY;
                            }

                            if ((mask.Mode & PrivacyMaskMode.PRIVACY_TRANCE) == PrivacyMaskMode.PRIVACY_TRANCE)
                            {
                                newMode |= PrivacyMaskMode.PRIVACY_OFFICE;
                            }

                            if ((mask.Mode & PrivacyMaskMode.PRIVACY_OFFICE) == PrivacyMaskMode.PRIVACY_OFFICE)
                            {
                                newMode |= PrivacyMaskMode.PRIVACY_OFFICE;
                            }

                            mask.Mode = newMode;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the office mode should be enabled.
        /// </summary>
        public MultiConfigEx<bool> EnableOfficeMode
        {
            get
            {
                // Office mode is read from the office bit alone; a missing first mask seeds false.
                VsPrivacyMask mask = _privacyMaskCache[0];
                MultiConfigEx<bool> multiConf = new MultiConfigEx<bool>(this.IsMultiConfig, true, false);
                if ((mask != null) && ((mask.Mode & PrivacyMaskMode.PRIVACY_OFFICE) == PrivacyMaskMode.PRIVACY_OFFICE))
                {
                    multiConf.Value = true;
                }

                bool isEnabled = multiConf.Value;

                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    mask = _privacyMaskCache[i];

                    if (mask != null)
                    {
                        PrivacyMaskMode currentMode = mask.Mode;
                        bool currentEnabled = (currentMode & PrivacyMaskMode.PRIVACY_OFFICE) == PrivacyMaskMode.PRIVACY_OFFICE;

                        if (isEnabled != currentEnabled)
                        {
                            multiConf.Value = false;
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                    else if (multiConf.Value)
                    {
                        multiConf.Value = false;
                        multiConf.IsUndefined = true;
                        return multiConf;
                    }
                }

                return multiConf;
            }

            set
            {
                foreach (VsPrivacyMask mask in _privacyMaskCache)
                {
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        // Disabling rebuilds the mode without the office bit; enabling turns a
                        // scrambling bit into the office bit and keeps an office bit.
                        if (!value.Value)
                        {
                            PrivacyMaskMode newMode = 0;
                            if ((mask.Mode & PrivacyMaskMode.PRIVACY_STATIONARY) == PrivacyMaskMode.PRIVACY_STATIONARY)
                            {
                                newMode |= PrivacyMaskMode.PRIVACY_STATIONARY;
                            }

                            // Disabling reads the merged EnableScramblingMode, which counts the
                            // office bit as scrambling. For example, a single mask with stationary
                            // plus office bits reads as scrambling, so it becomes stationary plus
                            // scrambling instead of losing masking on moving objects.
                            if (this.EnableScramblingMode.Value)
                            {
                                newMode |= PrivacyMaskMode.PRIVACY_TRANCE;
                            }

                            mask.Mode = newMode;
                        }
                        else
                        {
                            PrivacyMaskMode newMode = 0;
                            if ((mask.Mode & PrivacyMaskMode.PRIVACY_STATIONARY) == PrivacyMaskMode.PRIVACY_STATIONARY)
                            {
                                newMode |= PrivacyMaskMode.PRIVACY_STATIONARY;
                            }

                            if ((mask.Mode & PrivacyMaskMode.PRIVACY_TRANCE) == PrivacyMaskMode.PRIVACY_TRANCE)
                            {
                                newMode |= PrivacyMaskMode.PRIVACY_OFFICE;
                            }

                            if ((mask.Mode & PrivacyMaskMode.PRIVACY_OFFICE) == PrivacyMaskMode.PRIVACY_OFFICE)
                            {
                                newMode |= PrivacyMaskMode.PRIVACY_OFFICE;
                            }

                            mask.Mode = newMode;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets value for the mask color.
        /// </summary>
        public MultiConfigEx<KeyValuePair<string, MediaColor>> StaticObjectsModeMaskColor
        {
            get
            {
                // The default is black, keyed by its string form, so a conflicting or empty
                // selection still shows a valid colour entry.
                MultiConfigEx<KeyValuePair<string, MediaColor>> multiConf = new MultiConfigEx<KeyValuePair<string, MediaColor>>(
                                                                                this.IsMultiConfig,
                                                                                true,
                                                                                new KeyValuePair<string, MediaColor>(MediaColors.Black.ToString(), MediaColors.Black));
                VsPrivacyMask firstMask = _privacyMaskCache[0];
                if (firstMask != null)
                {
                    // The key is the colour's string form; each entry pairs that text with the
                    // colour itself.
                    multiConf.Value = new KeyValuePair<string, MediaColor>(firstMask.MaskColor.ToString(), firstMask.MaskColor);
                }

                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    VsPrivacyMask mask = _privacyMaskCache[i];
                    if (mask != null)
                    {
                        // Only the colour part is compared; the key is derived from it and cannot
                        // differ independently.
                        if (mask.MaskColor != multiConf.Value.Value)
                        {
                            multiConf.Value = new KeyValuePair<string, MediaColor>(
                                MediaColors.Black.ToString(),
                                MediaColors.Black);
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                    else
                    {
                        // A missing mask conflicts only when the first source has one; if the
                        // first entry is also null the default black is kept as defined.
                        if (firstMask != null)
                        {
                            multiConf.Value = new KeyValuePair<string, MediaColor>(
                                MediaColors.Black.ToString(),
                                MediaColors.Black);
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                }

                return multiConf;
            }

            set
            {
                foreach (VsPrivacyMask mask in _privacyMaskCache)
                {
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        mask.MaskColor = value.Value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the color/transparency mode of the mask on static objects.
        /// </summary>
        public MultiConfigEx<int> StaticObjectsModeTransparencyLevel
        {
            get
            {
                VsPrivacyMask firstMask = _privacyMaskCache[0];
                // The range 0 to 100 is attached to the result, and CheckBounds below enforces it
                // on the value handed to the UI.
                MultiConfigEx<int> multiConf = new MultiConfigEx<int>(this.IsMultiConfig, true, 0);
                multiConf.MinValue = 0;
                multiConf.MaxValue = 100;
                if (firstMask != null)
                {
                    multiConf.Value = firstMask.TransparencyLevel;
                }

                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    VsPrivacyMask mask = _privacyMaskCache[i];
                    if (mask != null)
                    {
                        // For example, levels 40 and 60 stop at index 1 and return 0 flagged
                        // undefined.
                        if (mask.TransparencyLevel != multiConf.Value)
                        {
                            multiConf.Value = 0;
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                    else
                    {
                        if (firstMask != null)
                        {
                            multiConf.Value = 0;
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                }

                // Reached only when all sources agree. A stored level of 150 is returned as 100
                // and logged; the mask itself is not changed by the getter.
                CheckBounds("StaticObjectsModeTransparencyLevel", multiConf);

                return multiConf;
            }

            set
            {
                foreach (VsPrivacyMask mask in _privacyMaskCache)
                {
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        // Values are written as given; this setter does not clamp to the getter's
                        // range.
                        mask.TransparencyLevel = value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the full static object configuration should be shown.
        /// </summary>
        public MultiConfigEx<bool> EnableFullStaticObjectsMode
        {
            get
            {
                // With more than one source the full static-object editor is reported unavailable;
                // one source makes it available and true.
                if (this.VideoSources.Count > 1)
                {
                    return new MultiConfigEx<bool>(this.IsMultiConfig, false, false);
                }
                else
                {
                    return new MultiConfigEx<bool>(this.IsMultiConfig, true, true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the moving objects masking duration.
        /// </summary>
        public MultiConfigEx<int> MovingObjectsMaskingDuration
        {
            get
            {
                VsPrivacyMask firstMask = _privacyMaskCache[0];
                // The default duration is 1, used when no first mask exists and again as the
                // undefined value on conflict.
                MultiConfigEx<int> multiConf = new MultiConfigEx<int>(this.IsMultiConfig, true, 1);
                multiConf.MinValue = 0;
                multiConf.MaxValue = Int32.MaxValue;
                if (firstMask != null)
                {
                    multiConf.Value = firstMask.PrivacyDuration;
                }

                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    VsPrivacyMask mask = _privacyMaskCache[i];
                    if (mask != null)
                    {
                        // For example, durations 5 and 5 stay defined as 5, while 5 and 8 return 1
                        // flagged undefined.
                        if (mask.PrivacyDuration != multiConf.Value)
                        {
                            multiConf.Value = 1;
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                    else
                    {
                        // A source without a mask conflicts only when the first source has one,
                        // the same rule as the other numeric mask settings.
                        if (firstMask != null)
                        {
                            multiConf.Value = 1;
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                }

                return multiConf;
            }

            set
            {
                foreach (VsPrivacyMask mask in _privacyMaskCache)
                {
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        // Sources with a null cache entry keep no mask; only cached copies receive
                        // the duration.
                        mask.PrivacyDuration = value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the moving objects masking granularity.
        /// </summary>
        public MultiConfigEx<int> MovingObjectsMaskingGranularity
        {
            get
            {
                // Granularity follows the same merge as the duration: first mask seeds, any
                // difference or missing mask gives 1 flagged undefined.
                VsPrivacyMask firstMask = _privacyMaskCache[0];
                MultiConfigEx<int> multiConf = new MultiConfigEx<int>(this.IsMultiConfig, true, 1);
                multiConf.MinValue = 0;
                multiConf.MaxValue = Int32.MaxValue;
                if (firstMask != null)
                {
                    multiConf.Value = firstMask.PrivacySize;
                }

                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    VsPrivacyMask mask = _privacyMaskCache[i];
                    if (mask != null)
                    {
                        if (mask.PrivacySize != multiConf.Value)
                        {
                            multiConf.Value = 1;
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                    else
                    {
                        if (firstMask != null)
                        {
                            multiConf.Value = 1;
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                }

                return multiConf;
            }

            set
            {
                foreach (VsPrivacyMask mask in _privacyMaskCache)
                {
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        mask.PrivacySize = value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the moving objects masking sensitivity.
        /// </summary>
        public MultiConfigEx<int> MovingObjectsMaskingSensitivity
        {
            get
            {
                // Sensitivity uses the same merge and default of 1 as duration and granularity.
                VsPrivacyMask firstMask = _privacyMaskCache[0];
                MultiConfigEx<int> multiConf = new MultiConfigEx<int>(this.IsMultiConfig, true, 1);
                multiConf.MinValue = 0;
                multiConf.MaxValue = Int32.MaxValue;

                if (firstMask != null)
                {
                    multiConf.Value = firstMask.PrivacySensibility;
                }

                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    VsPrivacyMask mask = _privacyMaskCache[i];
                    if (mask != null)
                    {
                        if (mask.PrivacySensibility != multiConf.Value)
                        {
                            multiConf.Value = 1;
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                    else
                    {
                        if (firstMask != null)
                        {
                            multiConf.Value = 1;
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                }

                return multiConf;
            }

            set
            {
                foreach (VsPrivacyMask mask in _privacyMaskCache)
                {
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        mask.PrivacySensibility = value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether black/white scrambling on moving objects should be used.
        /// </summary>
        public MultiConfigEx<bool> MovingObjectsEnableBlackWhite
        {
            get
            {
                VsPrivacyMask firstMask = _privacyMaskCache[0];
                // The black/white flag seeds false when the first source has no mask.
                MultiConfigEx<bool> multiConf = new MultiConfigEx<bool>(this.IsMultiConfig, true, false);
                if (firstMask != null)
                {
                    multiConf.Value = firstMask.PrivacyBW;
                }

                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    VsPrivacyMask mask = _privacyMaskCache[i];
                    if (mask != null)
                    {
                        if (mask.PrivacyBW != multiConf.Value)
                        {
                            multiConf.Value = false;
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                    else
                    {
                        if (firstMask != null)
                        {
                            multiConf.Value = false;
                            multiConf.IsUndefined = true;
                            return multiConf;
                        }
                    }
                }

                return multiConf;
            }

            set
            {
                foreach (VsPrivacyMask mask in _privacyMaskCache)
                {
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        // While the merged office mode reads true, black/white is forced off
                        // whatever the user chose. If the office mode is undefined its value reads
                        // false, so the chosen value is written.
                        if (this.EnableOfficeMode.Value)
                        {
                            mask.PrivacyBW = false;
                        }
                        else
                        {
                            mask.PrivacyBW = value.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the masks for static objects.
        /// </summary>
        public MultiConfigEx<UniversalShapeCollection> StaticObjectsMasks
        {
            get
            {
                // If the configuration contains more than one VideoSource, returns false because this combination of 
                // settings for the static masks is not supported.
                if (this.VideoSources.Count == 1)
                {
                    // A single source exposes the static areas of its cached copy, so the editor
                    // works on the copy and the entity changes only on StorePrivacyMasks.
                    return new MultiConfigEx<UniversalShapeCollection>(this.IsMultiConfig, true, this._privacyMaskCache[0].StaticAreas);
                }
                else
                {
                    return new MultiConfigEx<UniversalShapeCollection>(this.IsMultiConfig, false, null);
                }
            }

            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // Only the first cache entry is written; the getter makes this available for a
                    // single source only.
                    this._privacyMaskCache[0].StaticAreas = value.Value;
                }
            }
        }

        /// <summary>
        /// Gets the newest privacy mask for the static objects. Additionally, it checks whether every privacy mask is same.
        /// We're only using the static object mask of the first one
        /// </summary>
        /// <returns>returns the newest privacy mask.</returns>
        public VsPrivacyMask GetNewestStaticObjectsMask()
        {
            if (this.StaticObjectsMasks.IsAvailable)
            {
                // Returns the entity's stored newest mask, not the cached copy, so unsaved edits
                // in the cache are not visible through it.
                return this.VideoSources[0].GetNewestPrivacyMask();
            }
            return null;
        }

        /// <summary>
        /// Deletes the privacy masking history.
        /// </summary>
        public void DeletePrivacyMaskingHistory()
        {
            foreach (VideoSourceEntity vs in this.VideoSources)
            {
                // Only the entities' history lists are cleared; the cache keeps its copies until
                // InitNewestPrivacyMasks runs again.
                vs.PrivacyMasks.Clear();
            }
        }

        /// <summary>
        /// Caches the newest privacy masks.
        /// </summary>
        public void InitNewestPrivacyMasks()
        {
            // Clearing first keeps the cache at exactly one entry per source, in VideoSources
            // order.
            _privacyMaskCache.Clear();
            foreach (VideoSourceEntity vs in this.VideoSources)
            {
                VsPrivacyMask mask = vs.GetNewestPrivacyMask();
                if (mask != null)
                {
                    // A copy is cached so property setters can change it freely without altering
                    // the stored history before StorePrivacyMasks decides to save.
                    _privacyMaskCache.Add(mask.CreateCopy());
                }
                else
                {
                    // A source without a newest mask gets a null cache entry, which keeps the index
                    // pairing between the cache and VideoSources.
                    Log.Warn("InitNewestPrivacyMasks", " GetNewestPrivacyMask returned no valid privacy mask.");
                    _privacyMaskCache.Add(null);
                }
            }
        }

        /// <summary>
        /// Stores the privacy masks.
        /// Iwe don't want to save them directly because than we get real hard to decide on when we
        /// have to close validity of the privacy masks.
        /// </summary>
        public void StorePrivacyMasks()
        {
            // Cache index i is paired with video source index i. Sources without a mask during
            // caching hold a null entry, which is skipped here.
            for (int i = 0; i < _privacyMaskCache.Count; i++)
            {
                List<VsPrivacyMask> masks = this.VideoSources[i].PrivacyMasks;
                VsPrivacyMask newMask = _privacyMaskCache[i];
                // The stored newest mask is fetched before any list change, so comparison and date
                // closing both refer to the mask that was current.
                VsPrivacyMask oldMask = this.VideoSources[i].GetNewestPrivacyMask();
                if (newMask == null)
                {
                    continue;
                }

                // Validity dates are ignored in the comparison, so a copy with unchanged settings
                // adds no new history entry.
                if (!newMask.EqualsIgnoreValidDates(oldMask))
                {
                    // Drops the oldest entry once the history holds more than 200. For example,
                    // 201 entries become 200, then 199 after removing the old mask, and 201 again
                    // after both adds.
                    if (masks.Count > 200)
                    {
                        masks.RemoveAt(0);
                    }
                    // The old mask is taken out and re-added below so it sits just before the new
                    // mask at the end of the list.
                    if (masks.Contains(oldMask))
                    {
                        masks.Remove(oldMask);
                    }
                    // One timestamp serves both masks, so the old one ends at systemTime and the
                    // new one starts one unit later, leaving no overlap.
                    long systemTime = TimeConversion.DateTimeToLong(DateTime.Now);
                    newMask.ValidFrom = systemTime + 1;
                    // The new mask is open-ended until a later save closes it.
                    newMask.ValidTill = TimeConversion.MaxAsLong;
                    if (oldMask != null)
                    {
                        // A source that had no stored mask only receives the new one.
                        oldMask.ValidTill = systemTime;
                        masks.Add(oldMask);
                    }
                    masks.Add(newMask);
                }
            }
            // Refreshing the cache turns the just-saved masks into new copies, so further edits
            // start from the saved state.
            InitNewestPrivacyMasks();
        }

        /// <summary>
        /// Disabled audio in all other profiles.
        /// </summary>
        /// <param name="newAudioSourceID">The new audio source ID.</param>
        public void DisableAudioInAllProfiles(long newAudioSourceID)
        {
            foreach (VideoSourceEntity vsm in this.VideoSources)
            {
                // The source whose ID equals newAudioSourceID keeps its settings; every other
                // selected source loses audio in its base profile and in each video profile.
                if (vsm.ID != newAudioSourceID)
                {
                    vsm.BaseProfileAudioEnabled = false;

                    foreach (VideoProfile vp in vsm.VideoProfiles)
                    {
                        vp.AudioEnabled = false;
                    }
                }
            }
        }
        #endregion

        #region Functions to get properties/data from the ConfigurationServerAccess

        private List<DewarpingLense> ImmerVisionLenses
        {
            get
            {
                // The list is built once and then reused from the backing field on later reads.
                if (IMMERVISIONLENSES != null)
                {
                    return IMMERVISIONLENSES;
                }
                // The native library reports how many lens descriptions it holds and returns a
                // pointer to the first.
                Int32 count = DotNetIMV1Wrapper.CameraInterface.StaticGetLensDescriptionCount();
                unsafe
                {
                    sbyte* strPtr = DotNetIMV1Wrapper.CameraInterface.StaticGetLensDescription();
                    IntPtr ptrDescription = new IntPtr(strPtr);

                    IMMERVISIONLENSES = new List<DewarpingLense>();

                    // offset is zero for the first item and then the marshalled size of the
                    // previous struct, so each pass advances the pointer one struct, walking a
                    // contiguous array of descriptions.
                    int offset = 0;
                    for (int i = 0; i < count; i++)
                    {
                        ptrDescription = IntPtr.Add(ptrDescription, offset);
                        // Each struct is copied out of native memory into a managed
                        // LensDescription before its name and RPL are read.
                        LensDescription lens = (LensDescription)Marshal.PtrToStructure(ptrDescription, typeof(LensDescription));
                        offset = Marshal.SizeOf(lens);
                        // Every lens gets the same fixed vendor label alongside its native name
                        // and RPL value.
                        IMMERVISIONLENSES.Add(new DewarpingLense("Immervision", lens.Name, lens.RPL));
                    }
                    return IMMERVISIONLENSES;
                }
            }
        }


        /// <summary>
        /// Enables /disables the virtual camera for VS(s)
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        public void EnableVCam(bool enable)
        {
            for (int i = 0; i < this.VideoSources.Count; i++)
            {
                VideoSourceEntity vs = this.VideoSources[i];
                // VideoServers and DeviceDefinitions must be index-paired with VideoSources, since
                // the same index selects all three for each call.
                VideoConfigLayerViewModel.ModifyVCamVideoSource(ref vs, this.VideoServers[i], this.DeviceDefinitions[i]);
            }
        }

        /// <summary>
        /// Gets a value indicating whether virtual cams are configurable.
        /// </summary>
        public bool CanVCam
        {
            get
            {
                // Only one single camera allowed
                if (this.VideoSources.Count != 1)
                {
                    return false;
                }
                // If the camera can virtual camera cropping and cropping is enabled, the virtual camera settings are visible
                if (this.DeviceDefinitions[0].VirtualCameraDefinition.CanVirtualCameraCropping && this.VideoSources[0].Cropping.Enabled)
                {
                    return true;
                }
                return false;
            }
        }

        #endregion

        #region public helper methods

        /// <summary>
        /// Gets a value indicating whether multiple VideoServers are configured.
        /// </summary>
        public bool IsMultiConfig
        {
            // Counts servers, not sources: two sources on one server give false here.
            get { return this.VideoServers.Count > 1; }
        }

        /// <summary>
        /// Gets or sets a value indicating if VIDEO database entries need to be alreay logged during motion
        /// (Record data post Alert)
        /// </summary>
        public MultiConfigEx<int> RecordOnMotionPostAlert
        {
            get
            {
                // The first source seeds the merged post-alarm time, with a range of 0 to
                // Int32.MaxValue attached.
                MultiConfigEx<int> multiConf = new MultiConfigEx<int>(
                    this.IsMultiConfig,
                    true,
                    this.VideoSources[0].RecordOnMotionProperty.RecordOnMotionPostAlarm) { MinValue = 0, MaxValue = Int32.MaxValue };

                foreach (VideoSourceEntity vs in this.VideoSources)
                {
                    // The loop does not stop at a conflict: later sources are compared with the
                    // default now in Value. For example, 10 and 20 give the default flagged
                    // undefined; 10, 20 and a default-valued source still end undefined.
                    if (vs.RecordOnMotionProperty.RecordOnMotionPostAlarm != multiConf.Value)
                    {
                        multiConf.Value = RecordOnMotionProperties.RecOnMotionPostDefaultValue;
                        multiConf.IsUndefined = true;
                    }
                }

                return multiConf;
            }

            set
            {
                // The setter writes the value only when it is available, defined and flagged as
                // changed, so each source keeps its own setting otherwise.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity vs in this.VideoSources)
                    {
                        vs.RecordOnMotionProperty.RecordOnMotionPostAlarm = value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the time to record before an alert data base entry will be created
        /// (Record data pre alert).
        /// </summary>
        public MultiConfigEx<int> RecordOnMotionPreAlert
        {
            get
            {
                // The pre-alarm time is merged the same way, with its own default on conflict.
                MultiConfigEx<int> multiConf = new MultiConfigEx<int>(
                    this.IsMultiConfig,
                    true,
                    this.VideoSources[0].RecordOnMotionProperty.RecordOnMotionPreAlarm) { MinValue = 0, MaxValue = Int32.MaxValue };

                foreach (VideoSourceEntity vs in this.VideoSources)
                {
                    if (vs.RecordOnMotionProperty.RecordOnMotionPreAlarm != multiConf.Value)
                    {
                        multiConf.Value = RecordOnMotionProperties.RecOnMotionPreDefaultValue;
                        multiConf.IsUndefined = true;
                    }
                }

                return multiConf;
            }

            set
            {
                // As for the post-alarm time, an undefined or unchanged value leaves each source's
                // own setting.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity vs in this.VideoSources)
                    {
                        vs.RecordOnMotionProperty.RecordOnMotionPreAlarm = value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether record on motion is enabled.
        /// </summary>
        public MultiConfigEx<bool> RecordOnMotionEnabled
        {
            get
            {
                // The first source seeds the merged flag; a conflict sets false and undefined
                // without leaving the loop.
                MultiConfigEx<bool> multiConf = new MultiConfigEx<bool>(
                    this.IsMultiConfig,
                    true,
                    this.VideoSources[0].RecordOnMotionProperty.RecordOnMotionEnabled);

                foreach (VideoSourceEntity vs in this.VideoSources)
                {
                    if (vs.RecordOnMotionProperty.RecordOnMotionEnabled != multiConf.Value)
                    {
                        multiConf.Value = false;
                        multiConf.IsUndefined = true;
                    }
                }

                return multiConf;
            }

            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // every VS currently has the same value
                    foreach (VideoSourceEntity vs in this.VideoSources)
                    {
                        vs.RecordOnMotionProperty.RecordOnMotionEnabled = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // A defined value not marked as changed restores each source's flag from
                    // OriginalVideoSources at the same index, which must line up with
                    // VideoSources.
                    int index = 0;

                    foreach (VideoSourceEntity vs in this.VideoSources)
                    {
                        vs.RecordOnMotionProperty.RecordOnMotionEnabled = this.OriginalVideoSources[index].RecordOnMotionProperty.RecordOnMotionEnabled;
                        index++;
                    }
                }
            }
        }
        #endregion

        #region Utility methods

        /// <summary>
        /// Checks the bounds.
        /// "Normalize" the value to be within the upper/lower bounds
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="multiConfig">The multi config.</param>
        internal static void CheckBounds(string methodName, MultiConfigEx<int> multiConfig)
        {
            // The upper bound is checked first, so if MinValue exceeded MaxValue the value would
            // end at MinValue. For example, 150 with bounds 0 and 100 becomes 100.
            if (multiConfig.Value > multiConfig.MaxValue)
            {
                Log.Info(methodName, "Value (" + multiConfig.Value + ") was greater than MaxValue (" + multiConfig.MaxValue + "), Setting it to MAX_VALUE");

                multiConfig.Value = multiConfig.MaxValue;
            }

            // For example, -5 with bounds 0 and 100 becomes 0.
            if (multiConfig.Value < multiConfig.MinValue)
            {
                Log.Info(methodName, "Value (" + multiConfig.Value + ") was smaller than MinValue (" + multiConfig.MinValue + "), Setting it to MinValue");
                multiConfig.Value = multiConfig.MinValue;
            }
        }

        /// <summary>
        /// Checks the bounds.
        /// "Normalize" the value to be within the upper/lower bounds
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="multiConfig">The multi config.</param>
        internal static void CheckBounds(string methodName, MultiConfigEx<long> multiConfig)
        {
            // The long overload clamps the same way, upper bound first, then lower bound.
            if (multiConfig.Value > multiConfig.MaxValue)
            {
                Log.Info(methodName, "Value (" + multiConfig.Value + ") was greater than MaxValue (" + multiConfig.MaxValue + "), Setting it to MAX_VALUE");

                multiConfig.Value = multiConfig.MaxValue;
            }

            if (multiConfig.Value < multiConfig.MinValue)
            {
                Log.Info(methodName, "Value (" + multiConfig.Value + ") was smaller than MinValue (" + multiConfig.MinValue + "), Setting it to MinValue");
                multiConfig.Value = multiConfig.MinValue;
            }
        }
        
        #endregion
    }
}
