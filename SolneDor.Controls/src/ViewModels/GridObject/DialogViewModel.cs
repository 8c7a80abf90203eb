/*
 * Base dialog view model whose OK and Cancel commands set a nullable DialogResult to true or
 * false, with change notification, so a bound view can react. Null means no choice yet.
 */
using GalaSoft.MvvmLight;
using SolneDor.Base;
using System.Windows.Input;

namespace SolneDor.Controls.ViewModels.GridObject
{
	public class DialogViewModel : ObservableObject
	{
		private bool? _dialogResult;

		public ICommand OkCommand { get; private set; }
		public ICommand CancelCommand { get; private set; }

		public bool? DialogResult
		{
			get => _dialogResult;
			// Set raises the change notification only when the value actually changes.
			set => Set(ref _dialogResult, value, nameof(DialogResult));
		}

		public DialogViewModel()
		{
			// Both commands ignore their parameter and go through the virtual handlers, so
			// subclasses can override them.
			OkCommand = new RelayCommand(param => OnOk());
			CancelCommand = new RelayCommand(param => OnCancel());
		}

		/// <summary>
		/// An override that skips the base call leaves DialogResult unchanged.
		/// </summary>
		public virtual void OnOk()
		{
			DialogResult = true;
		}

		public virtual void OnCancel()
		{
			DialogResult = false;
		}
	}
}
