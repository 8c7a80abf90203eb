using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.ComponentModel;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaktionslogik für ISearchLogistic.xaml
    /// </summary>
    public partial class ISearchLogistic : UserControl
    {
        /// <summary>
        /// ctor
        /// </summary>
        public ISearchLogistic()
        {
            // Runs before InitializeComponent so the styles it adds are already in Resources when
            // the XAML is loaded.
            ResourceDictionaryExtensions.AddStyleResources(Resources);

            // Set before InitializeComponent so text and bindings in the XAML format dates and
            // numbers with the current UI culture.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentUICulture.IetfLanguageTag);               
            InitializeComponent();
        }
    }

    /// <summary>
    /// Interaktionslogik für ISearchProgressWindowLogistics.xaml
    /// </summary>
    public partial class ISearchProgressWindowLogistics : Window
    {
        /// <summary>
        /// True only when the code closed the window through CloseProgressBar, and false when the
        /// user closed it.
        /// </summary>
        private bool ExternalClosingCalled = false;

        /// <summary>
        /// ctor
        /// </summary>
        public ISearchProgressWindowLogistics()
        {
            ResourceDictionaryExtensions.AddStyleResources(Resources);

            InitializeComponent();
            // Every way of closing passes through this handler, including the close button and the
            // system close.
            Closing += new System.ComponentModel.CancelEventHandler(ISearchProgressWindow_Closing);
        }

        private void ISearchProgressWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A close not started by CloseProgressBar counts as a user cancel. DataContext must be
            // an ISearchProgressWindowViewModel at that point.
            if (!ExternalClosingCalled)
            {// cancel search task
                ISearchProgressWindowViewModel vm = DataContext as ISearchProgressWindowViewModel;
                vm.Cancelled = true;
            }
        }

        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        
        /// <summary>
        /// Close big progress bar
        /// </summary>
        public void CloseProgressBar()
        {
            // Can be called from any thread. Invoke is synchronous, so a caller on another thread
            // waits until the window has closed.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(CloseProgressBar));
                return;
            }

            // Must be set before Close, because the Closing handler runs inside Close and would
            // otherwise mark the search as cancelled.
            ExternalClosingCalled = true;
            Close();
        }

        /// <summary>
        /// Enables drag and drop function for smart search window 
        /// </summary>
        /// <param name="sender"> object from where event came</param> 
        /// <param name="e"> mouse button event attribut</param>
        void Drag(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the check must stay in front of
            // it.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.SizeAll;
                this.DragMove();
            }
        }

        /// <summary>
        /// Resets the cursor to his default value after left mouse button is released
        /// </summary>
        /// <param name="sender"> object from where event came</param> 
        /// <param name="e"> mouse button event</param> 
        private void ResetCursor(object sender, MouseEventArgs e)
        {
            // The move cursor set by Drag stays until the mouse moves with the left button
            // released.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
                this.Cursor = Cursors.Arrow;
        }
    }


    /// <summary>
    /// Interaktionslogik für ISearchResultControlLogistic.xaml
    /// </summary>
    public partial class ISearchResultControlLogistic : UserControl
    {
        /// <summary>
        /// ctor
        /// </summary>
        public ISearchResultControlLogistic()
        {
            InitializeComponent();
        }

        /// <summary>
        /// handles doubleclick event on listbox items and jumps to selected search result in archive
        /// </summary>
        private void listBox2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var vm = DataContext;
            // If DataContext is any other type, a double-click does nothing.
            if (vm is ISearchViewModel)
            {
                (vm as ISearchViewModel).JumpToSelectedResultInArchive();
            }
        }
    }
   
   
    /// <summary>
    /// Interaktionslogik für ISearchResultLogistic.xaml
    /// </summary>
    public partial class ISearchResultLogistic : Window
    {
        /// <summary>
        /// Constructor of ISearchResultLogistic
        /// </summary>
        public ISearchResultLogistic()
        {
            ResourceDictionaryExtensions.AddStyleResources(Resources);
            InitializeComponent();
        }
        
        /// <summary>
        /// Close the window
        /// </summary>
        /// <param name="sender"> object from where event came</param> 
        /// <param name="e"> mouse button event</param> 
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Enables drag and drop function for smart search window 
        /// </summary>
        /// <param name="sender"> object from where event came</param> 
        /// <param name="e"> mouse button event</param> 
        void Drag(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.SizeAll;
                this.DragMove();
            }
        }

        /// <summary>
        /// Reset the cursor to his default value after left mouse button is released
        /// </summary>
        /// <param name="sender"> object from where event came</param> 
        /// <param name="e"> mouse button event</param> 
        private void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
                this.Cursor = Cursors.Arrow;
        }
    }

    /// <summary>
    /// Interaktionslogik für ISearchUserFeedbackWindowLogistics.xaml
    /// </summary>
    public partial class ISearchUserFeedbackWindowLogistics : Window
    {
        /// <summary>
        /// ctor
        /// </summary>
        public ISearchUserFeedbackWindowLogistics()
        {
            ResourceDictionaryExtensions.AddStyleResources(Resources);
            InitializeComponent();            
        }

        /// <summary>
        /// Enables drag and drop function for smart search window 
        /// </summary>
        /// <param name="sender"> object from where event came</param> 
        /// <param name="e"> mouse button event</param> 
        void Drag(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.Cursor = Cursors.SizeAll;
                this.DragMove();
            }
        }

        /// <summary>
        /// Resets the cursor to his default value after left mouse button is released
        /// </summary>
        /// <param name="sender"> object from where event came</param> 
        /// <param name="e"> mouse button event</param> 
        private void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
                this.Cursor = Cursors.Arrow;
        }

        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true. It throws
            // if the window was not opened with ShowDialog.
            DialogResult = true;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // buttonExit is wired to this handler too, so it also returns true.
            DialogResult = true;
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
