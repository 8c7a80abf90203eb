using SolneDor.TextResources;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace SolneDor.Controls
{
	/// <summary>
	/// This view model is used to drive a progress bar dialog
	/// </summary>
	public class ProgressBarViewModel : INotifyPropertyChanged
	{
		#region public functions
		#region properties
		private int MaximumProperty;
		public int Maximum
		{
			get => MaximumProperty;
			set
			{
				// Setters raise PropertyChanged only on a real change; assigning the same value
				// notifies nothing.
				if (value != MaximumProperty)
				{
					MaximumProperty = value;
					NotifyPropertyChanged();
				}
			}
		}

		private int ValueProperty;
		public int Value
		{
			get => ValueProperty;
			set
			{
				if (value != ValueProperty)
				{
					ValueProperty = value;
					NotifyPropertyChanged();
				}
			}
		}

		private string RatioDoneProperty;
		public string RatioDone
		{
			get => RatioDoneProperty;
			set
			{
				if (value != RatioDoneProperty)
				{
					RatioDoneProperty = value;
					NotifyPropertyChanged();
				}
			}
		}

		private string TitleProperty;
		public string Title
		{
			get => TitleProperty;
			set
			{
				if (value != TitleProperty)
				{
					TitleProperty = value;
					NotifyPropertyChanged();
				}
			}
		}

		private string DescriptionProperty;
		public string Description
		{
			get => DescriptionProperty;
			set
			{
				if (value != DescriptionProperty)
				{
					DescriptionProperty = value;
					NotifyPropertyChanged();
				}
			}
		}
		#endregion

		public ProgressBarViewModel()
		{
			Reset();
		}

		// This method resets ProgressBar to initial state
		public void Reset()
		{
			// Title and Description are kept. RatioDone stays empty until the first Progress call.
			Maximum = 100;
			Value = 0;
			RatioDone = "";
		}

		public void SetMaximum(int maximum)
		{
			// Value is not clamped here; lowering Maximum below the current Value leaves Value
			// above it until Reset.
			Maximum = maximum;
		}

		// This method indicates that a step is done and updates the progress bar
		public void Progress()
		{
			// Value stops at Maximum, so extra calls leave the text at "100 / 100" with the
			// default maximum instead of running past it.
			if (Value < Maximum)
			{
				Value++;
			}

			StringBuilder ratioString = new StringBuilder();
			// After three steps with the default maximum this gives "3 / 100".
			ratioString.AppendFormat("{0} / {1}", Value, Maximum);
			RatioDone = ratioString.ToString();

			// Blocks the calling thread for at least a millisecond per step, so 500 steps add at
			// least half a second.
			Thread.Sleep(1);
		}

		// This method updates Title
		public void SetTitle(string title)
		{
			Title = title;
		}

		// This method updates Description
		public void SetDescription(string description)
		{
			Description = description;
		}

		// This method setups the export of master data on LPR watchlist settings
		public void SetExport()
		{
			//Update Title and Description
			Title = Resource1.ProgressBar_Titel_LPRExport;
			Description = Resource1.LPR_Export_MasterData_ProgressBar_Description;
		}

		// This method setups the import of master data on LPR watchlist settings
		public void SetImport()
		{
			// Update Title and Description
			Title = Resource1.ProgressBar_Titel_LPRImport;
			Description = Resource1.LPR_Import_MasterData_ProgressBar_Description;
		}

		// This method is called if the user cancelled the process
		public void Cancelled()
		{
			// OnCancelled is a plain field and may be null, in which case cancelling does nothing.
			if (OnCancelled != null)
				OnCancelled();
		}

		public Action OnCancelled;

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
