/*
 * Builds the data for the language selection dialog. Predefined entries are an OS-default entry
 * followed by the installed cultures; dynamic entries are sorted by display text. Each entry is
 * marked as checked if it matches the configured culture. The OK command writes the checked
 * culture to the configuration and shows a restart notice when that changes the language code ID.
 */
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// ViewModel for the language selection dialog
    /// </summary>
    public class LanguagesViewModel
    {
        public RelayCommand ButtonOKCommand { get; set; }
        public GenericListViewModel<LanguageViewModel> PredefinedLanguages { get; private set; }
        public GenericListViewModel<LanguageViewModel> DynamicLanguages { get; private set; }
        /// <summary>
        /// Computed on every read; the class raises no change notifications.
        /// </summary>
        public bool DynamicLanguagesAvailable
        {
            get { return DynamicLanguages.Elements.Count > 0; }
        }

        public LanguagesViewModel()
        {
            PredefinedLanguages = new GenericListViewModel<LanguageViewModel>();
            DynamicLanguages = new GenericListViewModel<LanguageViewModel>();
            CreateAvailableEntries();
        }

        /// <summary>
        /// Also creates ButtonOKCommand, so the command exists only after the constructor has run.
        /// </summary>
        private void CreateAvailableEntries()
        {
            // add entry for using OS culture
            PredefinedLanguages.Elements.Add(new LanguageViewModel(null));

            // add all installed neutral cultures containing TextResources
            foreach (CultureInfo cult in LocalizationHelper.AllCultures)
            {
                PredefinedLanguages.Elements.Add(new LanguageViewModel(cult));
            }

            // add all dynamically maintained languages
            var sortedDynamicLanguages = new List<LanguageViewModel>();
            foreach (CultureInfo cult in LocalizationHelper.AllDynamicSpecificCultures)
            {
                sortedDynamicLanguages.Add(new LanguageViewModel(cult));
            }

            // sort alphabetically by DisplayText. Wiki.QS-3806
            sortedDynamicLanguages.Sort(delegate (LanguageViewModel vmA, LanguageViewModel vmB)
            {
                // string.Compare with no options compares using the current culture's rules.
                return string.Compare(vmA.DisplayText, vmB.DisplayText);
            });

            DynamicLanguages.Elements.AddRange(sortedDynamicLanguages);

            ButtonOKCommand = new RelayCommand(SaveChanges);

        foreach (LanguageViewModel vm in PredefinedLanguages.Elements)
            {
                // Both lists are checked against the same configured culture, so the entry that is
                // checked can be in either list.
                vm.Checked = LocalizationHelper.CulturesEqual(vm.Model, ConfigurationManager.Conf.Culture);
            }
            foreach (LanguageViewModel vm in DynamicLanguages.Elements)
            {
                vm.Checked = LocalizationHelper.CulturesEqual(vm.Model, ConfigurationManager.Conf.Culture);
            }
        }

        private void SaveChanges(object obj)
        {
            // The predefined list is searched first, so its checked entry wins over a checked
            // dynamic entry.
            LanguageViewModel selectedLanguage = PredefinedLanguages.Elements.Find(m => m.Checked);
            if (selectedLanguage == null)
            {
                selectedLanguage = DynamicLanguages.Elements.Find(m => m.Checked);
            }
            // Reading LanguageCodeId before and after assigning Culture shows whether the new
            // culture changed the language code ID; only that case shows the restart notice.
            int languageCodeIdBeforeChanges = ConfigurationManager.Conf.LanguageCodeId;
            ConfigurationManager.Conf.Culture = selectedLanguage.Model;
            int languageCodeIdAfterChanges = ConfigurationManager.Conf.LanguageCodeId;

            if (languageCodeIdBeforeChanges != languageCodeIdAfterChanges)
            {
                VmsDialogs.ShowInfo(Resource1.Need_Restart_Description, string.Empty);
            }
        }
    }

    /// <summary>
    /// Viewmodel for a language wrapping a culture info
    /// </summary>
    public class LanguageViewModel
    {
        public bool Checked { get; set; }
        public CultureInfo Model { get; set; }
        public string DisplayText { get; set; }

        /// <summary>
        /// ParameterLess constructor required due to DataBinder
        /// </summary>
        public LanguageViewModel()
        {
        }

        public LanguageViewModel(CultureInfo model)
        {
            Model = model;

            string displayText;
            // A null model stands for the OS culture entry that CreateAvailableEntries adds first.
            if (Model == null)
            {
                displayText = Resource1.Culture_Default;
            }
            else
            {
                // For example, the neutral culture "de" gives "Deutsch (German)".
                displayText = model.NativeName + " (" + model.EnglishName + ")";
            }

            DisplayText = displayText;
        }

        public override string ToString()
        {
            return $"[{GetType().Name}] {DisplayText} ({Model})";
        }
    }
}
