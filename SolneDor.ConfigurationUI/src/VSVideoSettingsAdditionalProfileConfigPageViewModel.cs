/*
 * Backs the configuration page for one additional video profile of a multi-profile video source,
 * keeping a MultiVideoProfileConfiguration model, a VideoProfileConfigViewModel editor and a
 * classification list in step. UpdateViewModel needs Videoprofile to be set first; it loads the
 * editor from the model, hooks the editor's change callback and rebuilds the classification list
 * with ClassificationSelectionChanged as its callback. When a classification is selected, that
 * method asks before taking it away from the other profiles of VideoSource. UpdateEntity writes
 * the editor back into the model, and DataValid and DataReasonable combine the editor's checks
 * with the base page checks.
 */
using GalaSoft.MvvmLight.CommandWpf;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System.Collections.Generic;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Viewmodel für die Videoprofil Konfigurationsseite
    /// </summary>
    public class VSVideoSettingsAdditionalProfileConfigPageViewModel : VSConfigPageViewModel
    {
        /// <summary>
        /// VideoProfileConfigViewModel für das eigentliche Videoprofil
        /// </summary>
        private static readonly DependencyProperty AdditionalVideoProfileProperty = DependencyProperty.Register("AdditionalVideoProfile", typeof(VideoProfileConfigViewModel), typeof(VSVideoSettingsAdditionalProfileConfigPageViewModel), new UIPropertyMetadata(new PropertyChangedCallback(ConfigPageViewModel.OnPagePropertyChanged)));

        /// <summary>
        /// Viewmodel für die Klassifizierung des Videoprofils
        /// </summary>
        private static readonly DependencyProperty ClassificationsProperty = DependencyProperty.Register("Classifications", typeof(VideoClassificationListViewModel), typeof(VSVideoSettingsAdditionalProfileConfigPageViewModel), new UIPropertyMetadata(new PropertyChangedCallback(ConfigPageViewModel.OnPagePropertyChanged)));

        /// <summary>
        /// Eigentliches Videoprofil (Model-Daten)
        /// </summary>
        private MultiVideoProfileConfiguration _videoprofileProperty;
        /// <summary>
        /// Must be set before any classification selection changes, because
        /// ClassificationSelectionChanged reads all sibling profiles from it.
        /// </summary>
        public IMultiVideoSourceConfiguration VideoSource;

        /// <summary>
        /// Registered with default false and no change callback; this class has no CLR wrapper for
        /// it, so it is reached only through the property system or bindings.
        /// </summary>
        public static readonly DependencyProperty ShowSecondStreamConfigViaWebinterfaceProperty =
            DependencyProperty.Register("ShowSecondStreamConfigViaWebinterface", typeof(bool), typeof(VSVideoSettingsAdditionalProfileConfigPageViewModel),
           new UIPropertyMetadata(false));

        /// <summary>
        /// Kapselt den Zugriff auf die Model-Daten und stellt auch darüber hinaus modellierende Eigenschaften bereit.
        /// </summary>
        public MultiVideoProfileConfiguration Videoprofile
        {
            get { return _videoprofileProperty; }
            // Expects a non-null value whose Name is set, because the page caption is taken from
            // it at once.
            set
            {
                _videoprofileProperty = value;
                PageCaption = _videoprofileProperty.Name.Value;
            }
        }

        /// <summary>
        /// Liefert das VideoProfileConfigViewModel für das eigentliche Videoprofil 
        /// </summary>
        public VideoProfileConfigViewModel AdditionalVideoProfile
        {
            get { return (VideoProfileConfigViewModel)GetValue(AdditionalVideoProfileProperty); }
            set { SetValue(AdditionalVideoProfileProperty, value); }
        }

        /// <summary>
        /// Liefert das Viewmodel für die Klassifizierung des Videoprofils 
        /// </summary>
        public VideoClassificationListViewModel Classifications
        {
            get { return (VideoClassificationListViewModel)GetValue(ClassificationsProperty); }
            set { SetValue(ClassificationsProperty, value); }
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public VSVideoSettingsAdditionalProfileConfigPageViewModel()
            : base()
        {
            // Setup runs with IgnoreModified raised, and an empty editor is created so
            // AdditionalVideoProfile is not null before UpdateViewModel replaces its contents.
            IgnoreModified = true;
            PageCaption = "temp";
            AdditionalVideoProfile = new VideoProfileConfigViewModel();
            IgnoreModified = false;
        }

        /// <summary>
        /// Invoked by the classification list after its selection changes. For each selected
        /// classification, it searches every other profile (told apart by PageCaption) for an entry
        /// that already holds that classification ID. On a conflict it asks the user. "No" reports
        /// a change and returns without storing the new selection. "Yes" strips the ID from every
        /// entry of that profile. Example: X is selected, and profile "B" holds X in its second
        /// entry; answering Yes removes X from all of B's entries, and the selection is then
        /// stored.
        /// </summary>
        private void ClassificationSelectionChanged()
        {
            List<MultiVideoProfileConfiguration> allProfiles = VideoSource.AllVideoProfiles;

            foreach (VideoClassificationViewModel item in Classifications.Elements)
            {
                if (item.IsSelected)
                {
                    foreach (MultiVideoProfileConfiguration subProfile in allProfiles)
                    {
                        // Profiles are matched by name, so the page's own profile is skipped only
                        // while PageCaption equals its Name.
                        if (subProfile.Name.Value != PageCaption)
                        {
                            bool noDoubleUsage = true;
                            foreach (VideoProfile profile in subProfile.VideoProfiles)
                            {
                                if (profile.Classifications.Contains(item.VideoClassification.ID))
                                {
                                    // The question is asked once for each conflicting profile, so
                                    // two other profiles holding the same classification give two
                                    // prompts.
                                    if (ShowQuestion(Resource1.VideoSource_ProfileDoubleClassificationMsg,
                                        string.Format(Resource1.VideoSource_ProfileDoubleClassificationDesc, item.VideoClassification,
                                        profile.Name, PageCaption), false) == Base.VmsDialogResult.No)
                                    {
                                        OnMultiConfigValueChanged();
                                        return;
                                    }
                                    noDoubleUsage = false;
                                    break;
                                }
                            }
                            // This point is reached only after the user agreed, so removal runs
                            // over every entry of the profile, not just the one that matched.
                            if (!noDoubleUsage)
                            {
                                List<VideoProfile> videoprofiles = subProfile.VideoProfiles;
                                for (int i = 0; i < videoprofiles.Count; i++)
                                {
                                    if (videoprofiles[i].IsBaseProfile)
                                    {
                                        // Base-profile entries keep their classifications in the
                                        // video source at the same index, so VideoSources must
                                        // have at least as many items as VideoProfiles.
                                        subProfile.VideoSources[i].BaseProfileClassifications.Remove(item.VideoClassification.ID);
                                    }
                                    else
                                    {
                                        videoprofiles[i].Classifications.Remove(item.VideoClassification.ID);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached only when no prompt was answered No, so it commits the full current
            // selection to the editor.
            AdditionalVideoProfile.Classifications.Value = Classifications.SelectedVideoClassifications;
        }

        #region "Functions"

        /// <summary>
        /// Used to refresh the caption after the model's name has changed outside the Videoprofile
        /// setter.
        /// </summary>
        public void UpdatePageCaption()
        {
            PageCaption = _videoprofileProperty.Name.Value;
        }

        /// <summary>
        /// Setzt alle Model - Eigenschaften mit Werten aus dem Datenmodell
        /// </summary>
        ///<param name="entityAgent">Konfigurations-Agent</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;
            base.UpdateViewModel(entityAgent, ignoreModified);
            // Needs Videoprofile to have been assigned beforehand; a null model fails here.
            AdditionalVideoProfile.UpdateViewmodel(Videoprofile);
            // The callback is attached after loading, so filling the editor does not report a
            // change.
            AdditionalVideoProfile.OnVideoProfileChanged = OnMultiConfigValueChanged;
            // A fresh classification list is built on every reload. It is seeded with the editor's
            // current classifications and wired to ClassificationSelectionChanged.
            Classifications = new VideoClassificationListViewModel(ApplicationViewModel.ViewModel.ConfigModeInstallationID, ClassificationSelectionChanged, AdditionalVideoProfile.Classifications.Value);

            PageCaption = _videoprofileProperty.Name.Value;
            IgnoreModified = false;

            // A model that was adjusted while loading is reported as changed only after
            // IgnoreModified has been cleared again. The flag is reset first, so the next reload
            // does not report it a second time.
            if (Videoprofile.ModifiedOnLoad)
            {
                Videoprofile.ModifiedOnLoad = false;
                OnMultiConfigValueChanged();
            }

        }

        /// <summary>
        /// Aktualisiert alle Model - Eigenschaften mit Werten aus dem Datenmodell
        /// </summary>
        ///<param name="entityAgent">Konfigurations-Agent</param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // The editor first writes its values into its own profile object, and that object then
            // replaces Videoprofile, which also refreshes the page caption.
            base.UpdateEntity(entityAgent);
            AdditionalVideoProfile.UpdateVideoprofile();
            Videoprofile = AdditionalVideoProfile.Videoprofile;
        }

        public override List<DataValidResult> DataReasonable()
        {
            List<DataValidResult> reasonableResults = new List<DataValidResult>();
            // Adds at most one second-stream notice, however many device definitions belong to the
            // group, because the loop breaks on the first match. Results from the base page follow
            // it.
            foreach (DeviceDefinition devdef in Videoprofile.DeviceDefinitions)
            {
                if (devdef.IsMemberOfDeviceGroup(Base.DeviceGroups.Feature_SecondStreamReload))
                {
                    reasonableResults.Add(new DataValidResult(true, Resource1.VideoSource_Config_SecondStreamChangeOnCamera));
                    break;
                }
            }
            reasonableResults.AddRange(base.DataReasonable());
            return reasonableResults;
        }



        /// <summary>
        /// Prüft Plausibilität von Nutzereingaben. Im Falle fehlerhafter Eingaben wird die Erfassung der Konfiguration gestoppt.
        /// </summary>
        public override DataValidResult DataValid()
        {
            // The profile editor's check comes first; its first failure is returned and the base
            // checks are then skipped.
            DataValidResult retVal = AdditionalVideoProfile.DataValid();
            if (!retVal.IsValid)
            {
                return retVal;
            }

            return base.DataValid();
        }


        #endregion
    }




}
