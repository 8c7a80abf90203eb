// Stand-in for the Extended WPF Toolkit's wizard (Xceed.Wpf.Toolkit.Wizard and WizardPage): an items control that shows
// one page at a time with Back, Next, Finish and Cancel buttons. Next and Back follow the page's NextPage and
// PreviousPage (060's new-hardware wizard rewires them by page name), else the page order; Finish and Cancel close the
// window the wizard sits in with the dialog result true or false.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    public class WizardPage : ContentControl
    {
        public static readonly DependencyProperty NextPageProperty =
            DependencyProperty.Register(nameof(NextPage), typeof(WizardPage), typeof(WizardPage));

        public static readonly DependencyProperty PreviousPageProperty =
            DependencyProperty.Register(nameof(PreviousPage), typeof(WizardPage), typeof(WizardPage));

        public WizardPage NextPage
        {
            get { return (WizardPage)GetValue(NextPageProperty); }
            set { SetValue(NextPageProperty, value); }
        }

        public WizardPage PreviousPage
        {
            get { return (WizardPage)GetValue(PreviousPageProperty); }
            set { SetValue(PreviousPageProperty, value); }
        }
    }

    public class Wizard : ItemsControl
    {
        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register(
            nameof(CurrentPage), typeof(WizardPage), typeof(Wizard), new PropertyMetadata(null, (d, e) => ((Wizard)d).ShowCurrentPage()));

        static Wizard()
        {
            var bar = new FrameworkElementFactory(typeof(StackPanel));
            bar.SetValue(DockPanel.DockProperty, Dock.Bottom);
            bar.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            bar.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            AddButton(bar, "Back", NavigationCommands.PreviousPage, null);
            AddButton(bar, "Next", NavigationCommands.NextPage, null);
            AddButton(bar, "Finish", ApplicationCommands.Close, true);
            AddButton(bar, "Cancel", ApplicationCommands.Close, false);
            var root = new FrameworkElementFactory(typeof(DockPanel));
            root.AppendChild(bar);
            root.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Wizard), new FrameworkPropertyMetadata(typeof(Wizard)));
            TemplateProperty.OverrideMetadata(typeof(Wizard), new FrameworkPropertyMetadata(new ControlTemplate(typeof(Wizard)) { VisualTree = root }));
        }

        public Wizard()
        {
            CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, (s, e) => CurrentPage = Following(1), (s, e) => e.CanExecute = Following(1) != null));
            CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, (s, e) => CurrentPage = Following(-1), (s, e) => e.CanExecute = Following(-1) != null));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (s, e) => Window.GetWindow(this).DialogResult = (bool)e.Parameter));
        }

        public WizardPage CurrentPage
        {
            get { return (WizardPage)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (CurrentPage == null || !Items.Contains(CurrentPage))
            {
                CurrentPage = Items.OfType<WizardPage>().FirstOrDefault();
            }

            ShowCurrentPage();
        }

        private static void AddButton(FrameworkElementFactory bar, string text, ICommand command, object parameter)
        {
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(ContentControl.ContentProperty, text);
            button.SetValue(System.Windows.Controls.Primitives.ButtonBase.CommandProperty, command);
            button.SetValue(System.Windows.Controls.Primitives.ButtonBase.CommandParameterProperty, parameter);
            button.SetValue(MarginProperty, new Thickness(4));
            bar.AppendChild(button);
        }

        private WizardPage Following(int direction)
        {
            WizardPage current = CurrentPage;
            if (current == null)
            {
                return null;
            }

            WizardPage linked = direction > 0 ? current.NextPage : current.PreviousPage;
            int index = Items.IndexOf(current) + direction;
            return linked ?? (index >= 0 && index < Items.Count ? Items[index] as WizardPage : null);
        }

        private void ShowCurrentPage()
        {
            foreach (WizardPage page in Items.OfType<WizardPage>())
            {
                page.Visibility = page == CurrentPage ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
