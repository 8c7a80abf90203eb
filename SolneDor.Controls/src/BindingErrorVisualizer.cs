/*
 * Shows WPF binding problems as adorners on the controls of a window. Once a window has rendered,
 * OnContentRendered collects the binding expressions of its visual tree into Bindings and moves
 * error texts waiting in ErrorCache into that window's list in Errors. ShowMessage then adorns
 * each target whose type and Name appear in an error text. ShowWarnings, if the window's
 * ShowDataSourceWarnings is true, adorns targets whose binding has no resolved source. Bindings
 * holds a window's expressions only for that pass, while Errors keeps accumulating per window, and
 * warning adorners lose their text once their element gets a non-null DataContext.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace SolneDor.Controls
{
    public class BindingErrorVisualizer : TraceListener
    {
        #region private Fields

        private const string SOURCE_PATH = "BindingExpression:Path={0}";
        /// <summary>
        /// Formatted with a target's type name and Name; ShowMessage looks for the result as a
        /// substring of each error text.
        /// </summary>
        private const string TARGET_ELEMENT = "target element is '{0}' (Name='{1}');";
        private const string TARGET_PROPERTY = "target property is '{0}' (type '{1}')";
        /// <summary>
        /// Name of the public BindingExpression property read through reflection to get the element
        /// a binding writes to.
        /// </summary>
        private const string TARGET_NAME = "Target";

        /// <summary>
        /// Error texts not yet tied to a window; OnContentRendered appends all of them to the
        /// window being rendered and then empties the list.
        /// </summary>
        private static List<string> ErrorCache = new List<string>();
        /// <summary>
        /// Accumulated error texts per window; a window's list is created or extended by
        /// OnContentRendered and read by ShowMessage.
        /// </summary>
        private static Dictionary<Window, List<string>> Errors = new Dictionary<Window, List<string>>();
        /// <summary>
        /// Binding expressions grouped by element for each window; filled in OnContentRendered and
        /// cleared at the end of the same call, so ShowMessage and ShowWarnings find entries only
        /// while that call runs.
        /// </summary>
        private static Dictionary<Window, Dictionary<UIElement, List<BindingExpression>>> Bindings = new Dictionary<Window, Dictionary<UIElement, List<BindingExpression>>>();
        private static bool ListenerAdded;

        #endregion//Fields

        #region Dependency Properties

        public static readonly DependencyProperty ShowBindingErrorsProperty
        = DependencyProperty.RegisterAttached("ShowBindingErrors",
                typeof(bool),
                typeof(BindingErrorVisualizer),
                new PropertyMetadata(false, OnShowBindingErrorsPropertyChanged));

        /// <summary>
        /// Attached flag, false by default, that ShowWarnings reads from the window itself; while
        /// it is false no data-source warnings are drawn.
        /// </summary>
        public static readonly DependencyProperty ShowDataSourceWarningsProperty
            = DependencyProperty.RegisterAttached("ShowDataSourceWarnings",
                typeof(bool),
                typeof(BindingErrorVisualizer),
                new PropertyMetadata(false));

        [AttachedPropertyBrowsableForType(typeof(System.Windows.Window))]
        public static void SetShowBindingErrors(UIElement element, bool value)
        {
            element.SetValue(ShowBindingErrorsProperty, value);
        }

        [AttachedPropertyBrowsableForType(typeof(System.Windows.Window))]
        public static bool GetShowBindingErrors(UIElement element)
        {
            return (bool)element.GetValue(ShowBindingErrorsProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(System.Windows.Window))]
        public static void SetShowDataSourceWarnings(UIElement element, bool value)
        {
            element.SetValue(ShowDataSourceWarningsProperty, value);
        }

        [AttachedPropertyBrowsableForType(typeof(System.Windows.Window))]
        public static bool GetShowDataSourceWarnings(UIElement element)
        {
            return (bool)element.GetValue(ShowDataSourceWarningsProperty);
        }

        #endregion//Dependency Properties

        #region Ctor

        static BindingErrorVisualizer()
        {
            if (!ListenerAdded)
            {
                ListenerAdded = false;
            }
        }

        public override void Write(string message)
        {
        }
        public override void WriteLine(string message)
        {
        }

        #endregion//Ctor

        #region Methods

        private static void OnShowBindingErrorsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Handles a window's render: the handler detaches itself so the pass runs once per
        /// subscription, then ties cached errors to the window and draws error and warning
        /// adorners.
        /// </summary>
        private static void OnContentRendered(object sender, EventArgs e)
        {
            Window window = sender as Window;
            if (window != null)
            {
                window.ContentRendered -= OnContentRendered;
                // Add requires that the window has no entry yet; the Clear at the end of this
                // method keeps that true for a later pass.
                Dictionary<UIElement, List<BindingExpression>> tempBinding = BindingHelper.GetBindingExpressionsFromVisualTree(window);
                Bindings.Add(window, tempBinding);

                List<string> errorList;
                // Reuses an existing list so errors from earlier passes stay with the window and
                // new ones are appended after them.
                if (Errors.ContainsKey(window))
                    errorList = Errors[window];
                else
                {
                    errorList = new List<string>();
                    Errors.Add(window, errorList);
                }
                // Copies every cached error to this window, then clears the cache so the same text
                // is not handed to a second window.
                ErrorCache.ForEach(error => errorList.Add(error));
                ErrorCache.Clear();
            }

            // Both calls return at once when Bindings has no entry for the window.
            ShowMessage(window);
            ShowWarnings(window);

            Bindings.Clear();
        }

        /// <summary>
        /// Detaches its own handler and drops any binding snapshot kept for the window; Errors is
        /// left as it is.
        /// </summary>
        private static void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Window window = sender as Window;
            if (window == null)
                return;
            window.RemoveHandler(FrameworkElement.UnloadedEvent, new RoutedEventHandler(OnUnloaded));
            if (Bindings.ContainsKey(window))
                Bindings.Remove(window);
        }

        /// <summary>
        /// For each error text of the window, checks every collected binding whose target is a
        /// FrameworkElement and adds a BindingErrorAdorner carrying the full text when the text
        /// mentions that target's type and Name. The work grows as errors times bindings, and no
        /// existing adorner is looked for, so each match adds one.
        /// </summary>
        private static void ShowMessage(Window window)
        {
            if (!Bindings.ContainsKey(window))
                return;

            Dictionary<UIElement, List<BindingExpression>> tempBinding = Bindings[window];

            foreach (string error in Errors[window])
            {
                foreach (KeyValuePair<UIElement, List<BindingExpression>> pair in tempBinding)
                {
                    foreach (var item in pair.Value)
                    {
                        if (typeof(BindingExpression).GetProperty(TARGET_NAME, BindingFlags.Instance | BindingFlags.Public)?.GetValue(item) is FrameworkElement)
                        {
                            // For example, a Button named Save gives "target element is 'Button'
                            // (Name='Save');", and only error texts containing exactly that
                            // substring match.
                            string errorValue = string.Format(TARGET_ELEMENT, typeof(BindingExpression).GetProperty(TARGET_NAME, BindingFlags.Instance | BindingFlags.Public)?.GetValue(item).GetType().Name, ((FrameworkElement)typeof(BindingExpression).GetProperty(TARGET_NAME, BindingFlags.Instance | BindingFlags.Public)?.GetValue(item))?.Name);
                            if (error.Contains(errorValue))
                            {
                                UIElement element = typeof(BindingExpression).GetProperty(TARGET_NAME, BindingFlags.Instance | BindingFlags.Public)?.GetValue(item) as UIElement;
                                // GetAdornerLayer returns null when no adorner layer lies above
                                // the element; the error is then not shown for it.
                                var layer = AdornerLayer.GetAdornerLayer(element);
                                if (layer != null)
                                    layer.Add(new BindingErrorAdorner(element, error));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a warning adorner to each FrameworkElement target whose binding has no
        /// ResolvedSource, at most once per element, because an element that already carries a
        /// BindingErrorAdorner is skipped.
        /// </summary>
        private static void ShowWarnings(Window window)
        {
            if (!Bindings.ContainsKey(window) || !GetShowDataSourceWarnings(window))
                return;

            Dictionary<UIElement, List<BindingExpression>> dict = Bindings[window];

            foreach (KeyValuePair<UIElement, List<BindingExpression>> pair in dict)
            {
                foreach (BindingExpression item in pair.Value)
                {
                    if (typeof(BindingExpression).GetProperty(TARGET_NAME, BindingFlags.Instance | BindingFlags.Public)?.GetValue(item) is FrameworkElement element)
                    {
                        if (element is FrameworkElement fe)
                        {
                            // Skips bindings whose source has been resolved.
                            if (typeof(BindingExpression).GetProperty("ResolvedSource", BindingFlags.Instance | BindingFlags.Public)?.GetValue(item) != null)
                                continue;
                            // Subscribing to DataContextChanged lets a later non-null DataContext
                            // clear this warning's text.
                            if (GetBindingErrorAdorner(fe) == null)
                            {
                                fe.DataContextChanged += OnDataContextChanged;
                                UIElement target = typeof(BindingExpression).GetProperty(TARGET_NAME, BindingFlags.Instance | BindingFlags.Public)?.GetValue(item) as UIElement;
                                AdornerLayer layer = AdornerLayer.GetAdornerLayer(target);
                                if (layer != null)
                                {
                                    // The text depends on DataItem: null gives a no-data-source
                                    // text, a non-Visual item gives a text with its type name and
                                    // the binding path, and a Visual item leaves the message
                                    // empty.
                                    string message = "";
                                    if (item.DataItem == null)
                                        message = "Keine Datenquelle vorhanden.";
                                    else if (!(item.DataItem is Visual))
                                        message = "Die sekundäre Datenquelle enthält keinen Wert!\nPrimäre Datenquelle: " + item.DataItem.GetType().Name + "\nPfad: " + item.ParentBinding.Path.Path;
                                    layer.Add(new BindingErrorAdorner(target, message, true));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts once per subscription: on the first non-null DataContext it unsubscribes and clears
        /// the text of the element's adorner if that adorner is a warning; error adorners keep
        /// their text.
        /// </summary>
        private static void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            object newValue = e.NewValue;
            FrameworkElement source = sender as FrameworkElement;
            if (newValue != null && source != null)
            {
                source.DataContextChanged -= OnDataContextChanged;
                var adorner = GetBindingErrorAdorner(source);
                if (adorner != null && adorner.IsWarning)
                    adorner.ErrorText = null;
            }
        }

        /// <summary>
        /// Returns the first BindingErrorAdorner in the target's adorner layer, or null when there
        /// is no layer, no adorners, or none of that type.
        /// </summary>
        private static BindingErrorAdorner GetBindingErrorAdorner(UIElement target)
        {
            var layer = AdornerLayer.GetAdornerLayer(target);
            if (layer != null)
            {
                Adorner[] adorners = layer.GetAdorners(target);
                if (adorners != null)
                {
                    foreach (Adorner adorner in adorners)
                    {
                        if (adorner is BindingErrorAdorner a)
                            return a;
                    }
                }
            }
            return null;
        }


        #endregion
    }
}
