/*
 * Backs one license plate row in a master data item editor, where Text and RemoveCommand raise
 * change notifications when they are set.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.AccessControl
{
	public class AccessControlLicensePlateItemViewModel : ObservableObject
	{
		private ICommand _removeCommand;
		private string _text;
		private readonly AccessControlMasterDataItemViewModel _itemEditorVm;

		public ICommand RemoveCommand
		{
			get => _removeCommand;
			set => this.Set(ref _removeCommand, value, nameof(RemoveCommand));
		}

		public string Text
		{
			get => _text;
			set => this.Set(ref _text, value, nameof(Text));
		}

		/// <summary>
		/// The owning editor is passed in, so the remove command can ask it to drop this row.
		/// </summary>
		public AccessControlLicensePlateItemViewModel(AccessControlMasterDataItemViewModel itemEditorVm)
		{
			_itemEditorVm = itemEditorVm;
			RemoveCommand = new RelayCommand((param) =>
			{
				RemoveCommandHandler();
			});

			// Starts with an empty string rather than null.
			Text = "";
		}

		private void RemoveCommandHandler()
		{
			// The editor is handed this row object itself, so it can identify the row to remove.
			_itemEditorVm.RemoveLicenseplate(this);
		}
	}
}
