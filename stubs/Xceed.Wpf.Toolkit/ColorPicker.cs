// Stand-in for the Extended WPF Toolkit's colour picker (Xceed.Wpf.Toolkit.ColorPicker and ColorItem), on a combo box of
// colour swatches: the available colours first, then (ShowStandardColors) the named WPF colours. Pressing one sets
// SelectedColor and raises SelectedColorChanged.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class ColorItem
    {
        public ColorItem(Color color, string name)
        {
            Color = color;
            Name = name;
        }

        public Color Color { get; set; }

        public string Name { get; set; }
    }

    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            nameof(SelectedColor), typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(SelectedColorChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        private static readonly ColorItem[] StandardColors = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static)
            .Select(p => new ColorItem((Color)p.GetValue(null, null), p.Name)).ToArray();

        private bool _showStandardColors = true;
        private bool _displayColorAndName = true;

        public ColorPicker()
        {
            AvailableColors.CollectionChanged += (sender, e) => FillItems();
            ItemTemplate = MakeItemTemplate(true);
            FillItems();
        }

        public ObservableCollection<ColorItem> AvailableColors { get; } = new ObservableCollection<ColorItem>();

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        /// <summary>When false, a chosen colour is taken without its alpha, fully opaque.</summary>
        public bool UsingAlphaChannel { get; set; } = true;

        public bool ShowStandardColors
        {
            get { return _showStandardColors; }
            set { _showStandardColors = value; FillItems(); }
        }

        /// <summary>When false, the list shows the swatches only, without the colours' names.</summary>
        public bool DisplayColorAndName
        {
            get { return _displayColorAndName; }
            set { _displayColorAndName = value; ItemTemplate = MakeItemTemplate(value); }
        }

        public bool IsOpen
        {
            get { return IsDropDownOpen; }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem is ColorItem item)
            {
                Color color = item.Color;
                SelectedColor = UsingAlphaChannel ? color : Color.FromRgb(color.R, color.G, color.B);
            }
        }

        // A colour is taken as soon as it is pressed, so that a caller that removes the picker on that press (061's
        // counting chart does) still gets it.
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (ContainerFromElement(this, e.OriginalSource as DependencyObject) is ComboBoxItem container)
            {
                SelectedItem = ItemContainerGenerator.ItemFromContainer(container);
                IsDropDownOpen = false;
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            ColorItem match = ((List<ColorItem>)picker.ItemsSource).FirstOrDefault(i => i.Color == picker.SelectedColor);
            if (match == null)
            {
                picker.FillItems();
            }
            else
            {
                picker.SelectedItem = match;
            }

            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, SelectedColorChangedEvent));
        }

        // A selected colour that none of the offered ones matches is put first, so that the box still shows it.
        private void FillItems()
        {
            List<ColorItem> items = AvailableColors.ToList();
            if (_showStandardColors)
            {
                items.AddRange(StandardColors);
            }

            if (!items.Any(i => i.Color == SelectedColor))
            {
                items.Insert(0, new ColorItem(SelectedColor, SelectedColor.ToString()));
            }

            ItemsSource = items;
            SelectedItem = items.First(i => i.Color == SelectedColor);
        }

        private static DataTemplate MakeItemTemplate(bool withName)
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var swatch = new FrameworkElementFactory(typeof(Border));
            swatch.SetValue(WidthProperty, 20.0);
            swatch.SetValue(HeightProperty, 14.0);
            swatch.SetValue(Border.BorderBrushProperty, Brushes.Gray);
            swatch.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            swatch.SetBinding(Border.BackgroundProperty, new Binding(nameof(ColorItem.Color)) { Converter = new ColorToBrushConverter() });
            panel.AppendChild(swatch);
            if (withName)
            {
                var name = new FrameworkElementFactory(typeof(TextBlock));
                name.SetValue(MarginProperty, new Thickness(4, 0, 0, 0));
                name.SetBinding(TextBlock.TextProperty, new Binding(nameof(ColorItem.Name)));
                panel.AppendChild(name);
            }

            return new DataTemplate { VisualTree = panel };
        }

        private class ColorToBrushConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return new SolidColorBrush((Color)value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
