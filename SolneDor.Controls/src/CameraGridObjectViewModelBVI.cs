/*
 * Extends the camera grid view model with frame stepping, resync and export-range support,
 * exposing each as a RelayCommand for binding. The step commands select the entry and move Time by
 * a step built from NextPrevStepMin, NextPrevStepSec and NextPrevStepMs, then call Goto. The
 * export toggle state lives in ExportRangeButtonToggled, and the attached IExportSequenceHandler
 * receives it when SetExportRangeCommand runs and pushes changes back through ExportRangeChanged.
 */
using SolneDor.Base;
using SolneDor.Controls.ViewModels.GridObject;
using SolneDor.Media;
using System;
using System.Windows;
using SolneDor.Controls.ViewModels.GridObject;
using System.Windows.Input;

namespace SolneDor.Controls
{
	public class CameraGridObjectViewModelBVI : CameraGridObjectViewModel
	{
		#region Members
		// Dependency Property "ExportRangeButtonToggled"
		public static readonly DependencyProperty ExportRangeButtonToggledProperty =
		  DependencyProperty.Register(
			"ExportRangeButtonToggled", typeof(bool), typeof(CameraGridObjectViewModelBVI),
				new UIPropertyMetadata(false));

		public bool ExportRangeButtonToggled
		{
			get
			{
				if (!this.CheckAccess())
				{
					// When called off the owning thread, this re-enters the getter on the
					// dispatcher thread, where CheckAccess passes, and Invoke blocks until the
					// value is returned; the setter below works the same way.
					return (bool)this.Dispatcher.Invoke(new Func<bool>(delegate
					{
						return this.ExportRangeButtonToggled;
					}));
				}
				else
				{
					return (bool)GetValue(ExportRangeButtonToggledProperty);
				}
			}
			set
			{
				if (!this.CheckAccess())
				{
					this.Dispatcher.Invoke(new Action(delegate
					{
						this.ExportRangeButtonToggled = value;
					}));
				}
				else
				{
					SetValue(ExportRangeButtonToggledProperty, value);
				}
			}
		}

		private IExportSequenceHandler ExportSequenceHandlerProperty;

		public int NextPrevStepMin { get; set; }
		public int NextPrevStepSec { get; set; }
		public int NextPrevStepMs { get; set; }

		public DateTime NextPrevStep
		{
			// Only minutes, seconds and milliseconds matter; today's date just carries them, and
			// minutes or seconds outside 0 to 59 make the constructor throw. For example, Min 1,
			// Sec 30, Ms 250 gives a step of 90250.
			get { return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, NextPrevStepMin, NextPrevStepSec).AddMilliseconds(NextPrevStepMs); }
		}

		#endregion

		#region Events
		public Action MouseDoubleClick;
		public Action ResyncClick;
		#endregion

		public bool ShowPlayerControls { get; set; }
		public bool ShowResyncControl { get; set; }

		public IExportSequenceHandler ExportSequenceHandler
		  { get { return ExportSequenceHandlerProperty; }
		  
		    // A null value is ignored and the previous handler stays. Removing before adding keeps
		    // a single subscription when the same handler is assigned again.
		    set { if (value != null){ExportSequenceHandlerProperty = value; ExportSequenceHandlerProperty.ExportRangeChanged -= ExportSequenceHandler_ExportRangeChanged; ExportSequenceHandlerProperty.ExportRangeChanged += ExportSequenceHandler_ExportRangeChanged;}}
		}

		public override void Dispose()
		{
			if (ExportSequenceHandlerProperty != null) { ExportSequenceHandlerProperty.ExportRangeChanged -= ExportSequenceHandler_ExportRangeChanged; }
			base.Dispose();
		}

		private void ExportSequenceHandler_ExportRangeChanged(bool value)
		{
			this.ExportRangeButtonToggled = value;
		}

		public CameraGridObjectViewModelBVI(SolneDor.Media.CameraGridObject camGridObject)
			: base(camGridObject)
		{
		  NextFrameCommand = new RelayCommand(param => NextFrame());
		  PrevFrameCommand = new RelayCommand(param => PrevFrame());
		  ResyncCommand = new RelayCommand(param => Resync());
          SetExportRangeCommand = new RelayCommand(param => SetExportRange());

			NextPrevStepSec = 1;
			ShowPlayerControls = false;
			ShowResyncControl = false;
		}

		private void SetExportRange()
		{
			if (this.ExportSequenceHandler != null)
				this.ExportSequenceHandler.SetExportRange(ExportRangeButtonToggled);
		}

		private void NextFrame()
		{
			this.IsSelected = true;
			// With the default NextPrevStepSec of 1, the step is 1000; a zero step leaves Time
			// unchanged, so Goto is skipped.
			var newTime = Time + (NextPrevStep.Minute * 1000*60 + NextPrevStep.Second * 1000 + NextPrevStep.Millisecond);
			if (newTime != this.Time)
				Goto(GotoMode.Time, newTime);
		}

		private void PrevFrame()
		{
			this.IsSelected = true;
			// Steps back with GotoMode.Prev instead of GotoMode.Time, and skips Goto on a zero
			// step just as NextFrame does.
			var newTime = Time - (NextPrevStep.Minute * 1000 * 60 + NextPrevStep.Second * 1000 + NextPrevStep.Millisecond);
			if (newTime != this.Time)
				Goto(GotoMode.Prev, newTime);
		}

		private void Resync()
		{
			if (ResyncClick != null)
			{
				this.IsSelected = true;
				ResyncClick();
			}
		}

		#region Commands
		public ICommand NextFrameCommand { get; private set; }
		public ICommand SetExportRangeCommand { get; private set; }
		public ICommand PrevFrameCommand { get; private set; }
		public ICommand ResyncCommand { get; private set; }

		#endregion //Commands

		public override void OnMouseDoubleClick()
		{
			if (MouseDoubleClick != null)
				MouseDoubleClick();

			base.OnMouseDoubleClick();
		}
	}
}
