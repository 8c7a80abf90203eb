/*
 * Prints the chart currently shown in the counting tab. PrintCommandHandler first checks that the
 * query list is not empty, then opens a landscape print dialog and snapshots the chart control
 * into a bitmap. It places that bitmap, and optionally the channel, rule and date range of the
 * edited query, into a CountingPrintPage view model. It then measures and arranges the page to the
 * printer's imageable area and queues the print on the dispatcher. SetViewModels must be called
 * before the command runs, because the handler reads all three stored view models without checking
 * them.
 */
namespace SolneDor.Controls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using SolneDor.Base;
    using System.Printing;
    using SolneDor.TextResources;
    using System.Windows.Threading;
    using SolneDor.Media;
    using WinInterop = System.Windows.Interop;

    public class PrintChartViewModel : DependencyObject
    {
        /// <summary>
        /// EnablePrint only stores the flag; the print handler never reads it, so any gating of the
        /// print action happens in bindings outside this class.
        /// </summary>
        public static readonly DependencyProperty EnablePrintProperty = DependencyProperty.Register("EnablePrint", typeof(bool), typeof(PrintChartViewModel), new UIPropertyMetadata(false));
        /// <summary>
        /// When true, the printed page also carries the query's channel, rule and dates; when
        /// false, only the chart image and margin are set.
        /// </summary>
        public static readonly DependencyProperty PrintInfoProperty = DependencyProperty.Register("PrintInfo", typeof(bool), typeof(PrintChartViewModel), new UIPropertyMetadata(false));

    
        /// <summary>
        /// These three references start as null and are set only through SetViewModels.
        /// </summary>
        QuerysViewModel QuerysVm;
        NewQueryViewModel NewQueryVm;
        CountingTabControlViewModel CountingTabVm;

        public void SetViewModels(QuerysViewModel querys, NewQueryViewModel newQuery, CountingTabControlViewModel countingTab)
        {
            this.QuerysVm = querys;
            this.NewQueryVm = newQuery;
            this.CountingTabVm = countingTab;
        }

        public ICommand PrintCommand { get; protected set; }

        public PrintChartViewModel()
        {
            PrintCommand = new RelayCommand(new Action<object>(param => PrintCommandHandler()));        
        }


        public void PrintCommandHandler()
        {
            // An empty query list ends the command with an info message, before any dialog or
            // rendering takes place.
            if (QuerysVm.Querys.Count == 0)
            {
                VmsDialogs.ShowInfo(Resource1.PrintChartViewModel_NoCharts, string.Empty);
                return;
            }
            

            PrintDialog printDialog = new PrintDialog();
            // Landscape is preset on the ticket before the dialog opens, so the user sees it as
            // the default and may still change it.
            printDialog.PrintTicket.PageOrientation = PageOrientation.Landscape;
            if (printDialog.ShowDialog() == true)
            {

                // At 96 DPI one device-independent unit maps to one pixel, so the bitmap has the
                // chart's on-screen size, for example 800 x 450 units giving 800 x 450 pixels. The
                // double sizes are truncated by the int casts.
                RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)this.CountingTabVm.ChartControl.ActualWidth,
                                                                         (int)this.CountingTabVm.ChartControl.ActualHeight,
                                                                         96.0,
                                                                         96.0,
                                                                         PixelFormats.Default);//Render the visual data into a bitmap for the print page

                renderTarget.Render(this.CountingTabVm.ChartControl);
                BitmapSource imageSource = renderTarget;


                CountingPrintPageViewModel vm = new CountingPrintPageViewModel();
                CountingPrintPage page = new CountingPrintPage();



                //Get the available size of the printed page and set Measure and Arrange
                PrintCapabilities capabilities = printDialog.PrintQueue.GetPrintCapabilities(printDialog.PrintTicket);

                // The page is laid out to the imageable extent, the part of the sheet the printer
                // can reach, rather than to the full paper size.
                Size pageSize = new Size(capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);
                
                // Negative origins are clamped to zero. The same origin is reused for the right
                // and bottom, so an origin of 12 by 18 gives margins of 12, 18, 12, 18.
                Thickness printMargin = new Thickness(Math.Max(0, capabilities.PageImageableArea.OriginWidth),
                                                      Math.Max(0, capabilities.PageImageableArea.OriginHeight),
                                                      Math.Max(0, capabilities.PageImageableArea.OriginWidth),
                                                      Math.Max(0, capabilities.PageImageableArea.OriginHeight));

                if (PrintInfo)
                {
                    // These values are appended with += to whatever the page view model already
                    // holds for each field, rather than replacing it.
                    vm.ChannelName += NewQueryVm.SelectedChannel.Name;
                    vm.RuleName += NewQueryVm.SelectedRule.RuleName;
                    vm.StartDate += NewQueryVm.StartDate.ToString();
                    vm.EndDate += NewQueryVm.EndDate.ToString();
                    vm.PrintInfo = PrintInfo;
                }
                vm.Margin = printMargin;
                vm.PrintImage = imageSource;
                page.DataContext = vm;
                // Measure and Arrange are called by hand because the page is never added to a
                // window, and an element with no layout pass would print without a size.
                page.Measure(pageSize);
                page.Arrange(new Rect(0, 0, pageSize.Width, pageSize.Height));


                // Queuing at Loaded priority lets pending layout and data-binding work on the page
                // finish before PrintVisual captures it.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (Action)(() =>
                {
                    printDialog.PrintVisual(page, "SolneDor");
                })); //print page
            }

        }

        public bool EnablePrint
        {
            get 
            {
                return (bool)GetValue(EnablePrintProperty);
            }
            set 
            {
                SetValue(EnablePrintProperty, value);
            }
        }

        public bool PrintInfo
        {
            get
            {
                return (bool)GetValue(PrintInfoProperty);
            }
            set
            {
                SetValue(PrintInfoProperty, value);
            }
        }

        public void EnablePrintChanged(bool enablePrint)
        {
            this.EnablePrint = enablePrint;
        }


    }


}
