/*
 * Holds one result row: a property name and an error message exposed as dependency properties, the
 * config page the row refers to, and an InvalidEntries flag that starts false.
 * OpenConfigPageCommand ignores its parameter and passes this row to HandleOpenConfigPage when a
 * handler is set, leaving the handler to decide what to do with ConfigPage.
 */
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using System;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    public class CameraConverterResultViewModel : DependencyObject
    {
        public IConfigPageViewModel ConfigPage
        {
            get;
            set;
        }

        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }
        public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register(
            "PropertyName", typeof(string), typeof(CameraConverterResultViewModel), new UIPropertyMetadata(""));

        public string ErrorMsg
        {
            get { return (string)GetValue(ErrorMsgProperty); }
            set { SetValue(ErrorMsgProperty, value); }
        }
        public static readonly DependencyProperty ErrorMsgProperty = DependencyProperty.Register(
            "ErrorMsg", typeof(string), typeof(CameraConverterResultViewModel), new UIPropertyMetadata(""));


        public RelayCommand OpenConfigPageCommand { get; set; }

        public Action<CameraConverterResultViewModel> HandleOpenConfigPage;

        public bool InvalidEntries { get; set; }

        public CameraConverterResultViewModel()
        {
            OpenConfigPageCommand = new RelayCommand((object param) => { OpenConfigPageCommandHandler(); });
            InvalidEntries = false;
        }

        private void OpenConfigPageCommandHandler()
        {
            FireHandleOpenConfigPage();
        }

        /// <summary>
        /// Nothing happens when no handler is assigned. The row itself is passed, so the handler
        /// can read ConfigPage and PropertyName from it.
        /// </summary>
        private void FireHandleOpenConfigPage()
        {
            if (HandleOpenConfigPage != null)
            {
                HandleOpenConfigPage(this);
            }
        }
    }
}
