/*
 * Backs the dialog that adds or edits one bandwidth-optimization entry. ConvertFrom builds an
 * instance, restores the dialog position through Init, and fills name, resolution, frame rate and
 * quality from defaults or from a list entry. After the dialog closes with OK,
 * UpdateListEntryViewModel copies those four values back. Only Name has a change callback, and it
 * keeps ButtonOKEnabled equal to whether the name contains non-whitespace text. Window position is
 * read from the WindowBounds given to Init and written into it by UpdateConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using BandwidthOptimization = SolneDor.Base.Constants.BandwidthOptimization;
using SolneDor.Controls.ViewModels.Configuration;

namespace SolneDor.ConfigurationUI
{
   /// <summary>
   /// View-Model to enter or edit a Video Classification bandwidth-optimization entry
   /// </summary>
   public class EditVideoClassificationBandwidthOptimizationViewModel : DependencyObject
   {
      /// <summary>
      /// Top and Left have no change callback; they only carry the window position between Init and
      /// UpdateConfiguration.
      /// </summary>
      public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(int),
         typeof(EditVideoClassificationBandwidthOptimizationViewModel), new UIPropertyMetadata(0));

      public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(int),
         typeof(EditVideoClassificationBandwidthOptimizationViewModel), new UIPropertyMetadata(0));

      /// <summary>
      /// This is the only property whose change recomputes ButtonOKEnabled; editing the resolution,
      /// frame rate or quality leaves the button state as it is.
      /// </summary>
      public static readonly DependencyProperty NameProperty =
         DependencyProperty.Register(
            nameof(Name),
            typeof(string),
            typeof(EditVideoClassificationBandwidthOptimizationViewModel),
            new UIPropertyMetadata(null, OnPropertyChanged));

      public static readonly DependencyProperty BandwidthOptimizationResolutionProperty =
         DependencyProperty.Register(
            nameof(BandwidthOptimizationResolution),
            typeof(BandwidthOptimizationResolution),
            typeof(EditVideoClassificationBandwidthOptimizationViewModel));

      public static readonly DependencyProperty MinFrameRateProperty =
         DependencyProperty.Register(
            nameof(MinFrameRate),
            typeof(int),
            typeof(EditVideoClassificationBandwidthOptimizationViewModel));

      public static readonly DependencyProperty MaxFrameRateProperty =
         DependencyProperty.Register(
            nameof(MaxFrameRate),
            typeof(int),
            typeof(EditVideoClassificationBandwidthOptimizationViewModel));

      public static readonly DependencyProperty FrameRateProperty =
         DependencyProperty.Register(
            nameof(FrameRate),
            typeof(int),
            typeof(EditVideoClassificationBandwidthOptimizationViewModel));

      public static readonly DependencyProperty MinQualityProperty =
         DependencyProperty.Register(
            nameof(MinQuality),
            typeof(int),
            typeof(EditVideoClassificationBandwidthOptimizationViewModel));

      public static readonly DependencyProperty MaxQualityProperty =
         DependencyProperty.Register(
            nameof(MaxQuality),
            typeof(int),
            typeof(EditVideoClassificationBandwidthOptimizationViewModel));

      public static readonly DependencyProperty QualityProperty =
         DependencyProperty.Register(
            nameof(Quality),
            typeof(int),
            typeof(EditVideoClassificationBandwidthOptimizationViewModel));

      /// <summary>
      /// Starts as true, but ConvertFrom assigns Name, which runs the callback whenever the value
      /// differs from the null default. A new entry gets an empty name and so a disabled button,
      /// while an entry named "Low" gets an enabled one.
      /// </summary>
      public static readonly DependencyProperty ButtonOKEnabledProperty =
         DependencyProperty.Register(
            nameof(ButtonOKEnabled),
            typeof(bool),
            typeof(EditVideoClassificationBandwidthOptimizationViewModel),
            new UIPropertyMetadata(true));

      /// <summary>
      /// Set by Init and written by UpdateConfiguration.
      /// </summary>
      private WindowBounds StoredConfigData { get; set; }

      /// <summary>
      /// Builds the edit model for the dialog; a null list entry stands for a new entry.
      /// </summary>
      public static EditVideoClassificationBandwidthOptimizationViewModel ConvertFrom(
         VideoClassificationBandwidthOptimizationListEntryViewModel listEntryViewModel)
      {
         var vm = new EditVideoClassificationBandwidthOptimizationViewModel();

         // Init runs before the values are assigned, so the position is restored whether or not a
         // list entry is given.
         vm.Init(Base.Configuration.ConfigurationManager.Conf.ConfigModeEditVideoClassificationBandwidthOptimizationWindowBounds);

         if (listEntryViewModel == null)
         {
            vm.Name = String.Empty;
            // New entries start at the first known resolution and at the frame rate and quality
            // defaults of BandwidthOptimization; First() throws InvalidOperationException if
            // Resolutions is empty.
            vm.BandwidthOptimizationResolution = BandwidthOptimization.Resolutions.First();
            vm.FrameRate = BandwidthOptimization.DEFAULT_FRAME_RATE;
            vm.Quality = BandwidthOptimization.DEFAULT_QUALITY;
         }
         else
         {
            vm.Name = listEntryViewModel.Name;
            vm.BandwidthOptimizationResolution = listEntryViewModel.BandwidthOptimizationResolution;
            vm.FrameRate = listEntryViewModel.FrameRate;
            vm.Quality = listEntryViewModel.Quality;
         }

         return vm;
      }

      /// <summary>
      /// Change callback that refreshes the OK button state; the Name property passes it as
      /// metadata, so the button updates whenever the name changes.
      /// </summary>
      protected static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         // The as-cast yields null for any other DependencyObject, and the null-conditional call
         // then does nothing.
         var viewModel = d as EditVideoClassificationBandwidthOptimizationViewModel;

         viewModel?.UpdateButtonOKEnabled();
      }

      public EditVideoClassificationBandwidthOptimizationViewModel()
      {
         AvailableResolutions = BandwidthOptimization.Resolutions.ToList();

         // These four bounds are only set here; nothing in this class keeps FrameRate between
         // MinFrameRate and MaxFrameRate, or Quality between MinQuality and MaxQuality.
         MinFrameRate = 1000;
         MaxFrameRate = 30000;
         MinQuality = 10000;
         MaxQuality = 100000;
      }

      public int Top
      {
         get { return (int)GetValue(TopProperty); }
         set { SetValue(TopProperty, value); }
      }

      public int Left
      {
         get { return (int)GetValue(LeftProperty); }
         set { SetValue(LeftProperty, value); }
      }

      public string Name
      {
         get { return (string)GetValue(NameProperty); }
         set { SetValue(NameProperty, value); }
      }

      public BandwidthOptimizationResolution BandwidthOptimizationResolution
      {
         get { return (BandwidthOptimizationResolution)GetValue(BandwidthOptimizationResolutionProperty); }
         set { SetValue(BandwidthOptimizationResolutionProperty, value); }
      }

      /// <summary>
      /// Filled once in the constructor by ToList, so it is a separate list from
      /// BandwidthOptimization.Resolutions.
      /// </summary>
      public IList<BandwidthOptimizationResolution> AvailableResolutions { get; private set; }

      public int MinFrameRate
      {
         get { return (int)GetValue(MinFrameRateProperty); }
         set { SetValue(MinFrameRateProperty, value); }
      }

      public int MaxFrameRate
      {
         get { return (int)GetValue(MaxFrameRateProperty); }
         set { SetValue(MaxFrameRateProperty, value); }
      }

      public int FrameRate
      {
         get { return (int)GetValue(FrameRateProperty); }
         set { SetValue(FrameRateProperty, value); }
      }

      public int MinQuality
      {
         get { return (int)GetValue(MinQualityProperty); }
         set { SetValue(MinQualityProperty, value); }
      }

      public int MaxQuality
      {
         get { return (int)GetValue(MaxQualityProperty); }
         set { SetValue(MaxQualityProperty, value); }
      }

      public int Quality
      {
         get { return (int)GetValue(QualityProperty); }
         set { SetValue(QualityProperty, value); }
      }

      public bool ButtonOKEnabled
      {
         get { return (bool)GetValue(ButtonOKEnabledProperty); }
         set { SetValue(ButtonOKEnabledProperty, value); }
      }

      /// <summary>
      /// Copied from the bounds in Init; EditByDialog centers the window on its owner when this is
      /// false.
      /// </summary>
      public bool Initialized { get; private set; }

      /// <summary>
      /// Copies only the four edited values onto the list entry; position and the min/max bounds
      /// are not part of the entry.
      /// </summary>
      public void UpdateListEntryViewModel(VideoClassificationBandwidthOptimizationListEntryViewModel listEntryViewModel)
      {
         listEntryViewModel.Name = Name;
         listEntryViewModel.BandwidthOptimizationResolution = BandwidthOptimizationResolution;
         listEntryViewModel.FrameRate = FrameRate;
         listEntryViewModel.Quality = Quality;
      }

      public void Init(WindowBounds conf)
      {
         this.StoredConfigData = conf;
         // Left and Top are taken only when the stored bounds are marked initialized; otherwise
         // they keep their default of 0.
         this.Initialized = this.StoredConfigData.Initialized;

         if (this.Initialized)
         {
            this.Left = this.StoredConfigData.Left;
            this.Top = this.StoredConfigData.Top;
         }
      }

      /// <summary>
      /// Marks the stored bounds initialized and writes the current Left and Top into them.
      /// </summary>
      public void UpdateConfiguration()
      {
         this.StoredConfigData.Initialized = true;
         this.StoredConfigData.Left = this.Left;
         this.StoredConfigData.Top = this.Top;
      }

      /// <summary>
      /// Called from the Name change callback; being virtual together with
      /// CalculateButtonOKEnabled, it lets a derived model change the rule.
      /// </summary>
      protected virtual void UpdateButtonOKEnabled()
      {
         ButtonOKEnabled = CalculateButtonOKEnabled();
      }

      /// <summary>
      /// Null, empty and whitespace-only names disable OK: "" and " " give false, while "A" gives
      /// true.
      /// </summary>
      protected virtual bool CalculateButtonOKEnabled()
      {
         return !string.IsNullOrWhiteSpace(Name);
      }
   }
}
