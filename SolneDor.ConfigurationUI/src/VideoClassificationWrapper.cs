/*
 * Wraps a VideoClassification for WPF binding, exposing its Name, a derived LocalizedName and a
 * Delete flag as dependency properties. Setting Name writes it into the wrapped classification and
 * recomputes DefaultValue and LocalizedName. It then, like Delete, runs the owner's change
 * callback and marks the wrapper changed. Classifications with IDs 1 to 5 are treated as
 * predefined: they cannot be deleted, and they keep DefaultValue true only while named with their
 * default placeholder. A Rename command shows a name dialog that repeats until the user cancels or
 * enters a name that the owner's check accepts. Converting back returns the wrapped objects
 * themselves, so edits already live in them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using System.Windows;
using SolneDor.TextResources;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    public class VideoClassificationWrapper : DependencyObject
    {


        private bool _new;
        private bool _changed;
        private VideoClassification _videoClassificationProperty;

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(VideoClassificationWrapper),
            new UIPropertyMetadata(string.Empty, OnNameChange));

        /// <summary>
        /// Registered without a change handler, so updating it from OnNameChange is not counted as
        /// an edit.
        /// </summary>
        public static readonly DependencyProperty LocalizedNameProperty =
            DependencyProperty.Register("LocalizedName", typeof(string), typeof(VideoClassificationWrapper),
            new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty DeleteProperty =
            DependencyProperty.Register("Delete", typeof(bool), typeof(VideoClassificationWrapper),
            new UIPropertyMetadata(false, OnChange));

        private static void OnNameChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var entry = (source as VideoClassificationWrapper);
            // The classification is updated before the owner is notified, so the callback already
            // sees the new Name and LocalizedName.
            entry.OnNameChange();
            entry.OnChange();
        }

        private static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var entry = (source as VideoClassificationWrapper);
            entry.OnChange();
        }

        private VideoClassification VideoClassification
        {
            get
            {
                // A new classification gets ID -1, which the page view model replaces with the
                // next free ID when saving.
                if (_videoClassificationProperty == null)
                {
                    _videoClassificationProperty = new VideoClassification();
                    _videoClassificationProperty.ID = -1;
                    _videoClassificationProperty.DefaultValue = false;
                }
                return _videoClassificationProperty;
            }
            set
            {
                _videoClassificationProperty = value;
            }
        }

        private bool IsPredefinedVideoClassification(VideoClassification videoclassification)
        {
            var list = new List<int>() { 1, 2, 3, 4, 5 };
            return list.Contains(videoclassification.ID);
        }

        /// <summary>
        /// For example, ID 3 yields "[Default_Classification_3]", while any ID outside 1 to 5
        /// yields an empty string.
        /// </summary>
        private string GetPredefinedVideoClassificationDefaultName(VideoClassification videoclassification)
        {
            if (!IsPredefinedVideoClassification(videoclassification))
                return string.Empty;
            else
                return "[Default_Classification_" + videoclassification.ID + "]";
        }

        public string Name
        {
            get
            {
                return (string)GetValue(NameProperty);
            }
            set
            {
                SetValue(NameProperty, value);
            }
        }

        private void OnNameChange()
        {
            VideoClassification.Name = Name;
            // DefaultValue ends up true only for a predefined ID whose name equals its
            // placeholder. Renaming ID 3 to anything else sets it false, and naming it back sets
            // it true again.
            VideoClassification.DefaultValue = (VideoClassification.Name.Equals(
                GetPredefinedVideoClassificationDefaultName(VideoClassification)) && IsPredefinedVideoClassification(VideoClassification));
            LocalizedName = VideoClassification.ToString();
        }

        public string LocalizedName
        {
            get
            {
                return (string)GetValue(LocalizedNameProperty);
            }
            set
            {
                SetValue(LocalizedNameProperty, value);
            }
        }

        public bool Delete
        {
            get
            {
                return (bool)GetValue(DeleteProperty);
            }
            set
            {
                SetValue(DeleteProperty, value);
            }
        }

        /// <summary>
        /// Reads through VideoClassification, so for a new wrapper this also creates the default
        /// classification.
        /// </summary>
        public bool DeleteEnabled
        {
            get
            {
                return !IsPredefinedVideoClassification(VideoClassification);
            }
        }
      
        private Action _onChangeCallback;

        private void OnChange()
        {
            if (_onChangeCallback != null)
            {
                _onChangeCallback();
                _changed = true;
            }
        }

        #region Commands

        /// <summary>
        /// Rename command
        /// </summary>
        public RelayCommand Rename
        {
            get;
            private set;
        }

        private void DoRename()
        {
            var name = Resource1.Configuration_VideoClassifications_RenameMessage;

            var uc = new GetNameViewModel();
            uc.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            uc.Message = name;
            uc.Name = Name;

            bool? res;
            do
            {
                var v = new GetNameView { DataContext = uc };
                if (!uc.Initialized) v.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                res = VmsDialogs.ShowDialog(v);
                uc.UpdateConfiguration();
            } while (res == true && (!Name.Equals(uc.Name)) && !_checkName(uc.Name));

            if (res == true)
            {
                Name = uc.Name;
            }
        }


        #endregion Commands

        #region Create API

        private Func<string, bool> _checkName;

        private VideoClassificationWrapper(Func<string, bool> checkName, Action onChange)
        {
            VideoClassification = null;
            _new = true;
            // string.Empty matches the default value, so no change handler runs here and the
            // classification stays uncreated until something reads it.
            Name = string.Empty;
            _checkName = checkName;
            Rename = new RelayCommand(obj => DoRename());
            _onChangeCallback = onChange;
        }

        private VideoClassificationWrapper(VideoClassification entry, Func<string, bool> checkName, Action onChange)
        {
            // The classification is assigned before Name so that OnNameChange updates this same
            // instance. The callback is still null, so this does not mark the wrapper changed. An
            // entry whose name is empty raises no change at all, which leaves LocalizedName empty.
            VideoClassification = entry;
            _new = false;
            Name = entry.Name;
            _checkName = checkName;
            Rename = new RelayCommand(obj => DoRename());
            _onChangeCallback = onChange;
        }

        private VideoClassification ToVideoClassification()
        {
            // Returns the same wrapped instance rather than a copy, so changes such as an ID
            // assigned by the caller stay on this wrapper's classification.
            return VideoClassification;
           
        }

        
        public static VideoClassificationWrapper CreateNew(Func<string, bool> checkName, Action onChange)
        {
            return new VideoClassificationWrapper(checkName, onChange);
        }

        public static List<VideoClassificationWrapper> 
            Convert(List<VideoClassification> entries, Func<string, bool> checkName, Action onChange)
        {
            return entries.ConvertAll(e => new VideoClassificationWrapper(e, checkName, onChange));
        }

        public static List<VideoClassification> Convert(List<VideoClassificationWrapper> entries, bool onlyNewOrChanged)
        {
            // Returns all wrappers when onlyNewOrChanged is false; otherwise returns only those
            // created by CreateNew or edited after construction. The Delete flag is not
            // considered.
            return entries.FindAll(e => (!onlyNewOrChanged) || e._new || e._changed).
                ConvertAll(e => e.ToVideoClassification());
        }
        #endregion Create API

    }
}
