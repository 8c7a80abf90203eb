/*
 * Window that takes the advanced export view model as DataContext and exposes its camera content
 * control. MvvmLight's DispatcherHelper is initialised before the XAML loads.
 */
using System.Windows;
using System.Windows.Controls;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using GalaSoft.MvvmLight.Threading;

namespace SolneDor.Controls.Export
{
	/// <summary>
	/// Interaction logic for AdvancedExportView.xaml
	/// </summary>
	public partial class AdvancedExportView : Window
	{
		public Control CameraControl => CameraContentControl;

		public AdvancedExportView(IAdvancedExportViewModel advancedExportViewModel)
		{
			DataContext = advancedExportViewModel;

			DispatcherHelper.Initialize();

			InitializeComponent();
		}
	}
}
