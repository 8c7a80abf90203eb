/*
 * Edits the general settings of an OPC manager entity on top of HostInfoConfigPageViewModel,
 * adding only the entity's Name. UpdateViewModel loads the name after the base, UpdateEntity
 * writes it after the base, and DataValid rejects an invalid name before the base checks run.
 */
namespace SolneDor.ConfigurationUI
{
    using System;
    using System.Windows;

    using SolneDor.BusinessLogic;
    using SolneDor.Controls;
    using SolneDor.Controls.ViewModels.Configuration;
    using SolneDor.TextResources;

    public class OPCManagerGeneralConfigPageViewModel : HostInfoConfigPageViewModel
    {
        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(OPCManagerGeneralConfigPageViewModel), new UIPropertyMetadata(String.Empty, OnPagePropertyChanged));

        public OPCManagerGeneralConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;
            IgnoreModified = false;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            // The name is assigned with IgnoreModified set, so its OnPagePropertyChanged callback
            // runs with the flag on.
            IgnoreModified = true;
            Name = LayerHeavyweightEntity.Name;
            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);
            LayerHeavyweightEntity.Name = Name;
        }

        protected override bool CanExecuteDelete(object obj)
        {
            return base.CanExecuteDelete(obj);
        }

        /// <summary>
        /// When NameValid fails with a null or empty message, the error falls back to
        /// AddEntityNameNotUniqueDefault formatted with the current name; a non-empty message from
        /// NameValid is used as it is.
        /// </summary>
        public override DataValidResult DataValid()
        {
            DataValidResult nameValid = NameValid(Name);
            if (!nameValid.IsValid)
            {
                bool standardMessage = nameValid.Message == null || nameValid.Message.Equals(string.Empty);
                string defaultMessage = string.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
                string message = standardMessage ? defaultMessage : nameValid.Message;
                return new DataValidResult(false, message);
            }
            return base.DataValid();
        }
    }
}
