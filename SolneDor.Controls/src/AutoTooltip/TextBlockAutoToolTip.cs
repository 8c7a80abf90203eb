/*
 * Adds an AutoToolTip switch to a TextBlock that, once set true, turns on character-ellipsis
 * trimming and shows the full text as a tooltip only while the text is wider than the space the
 * block actually has. The change callback runs the first check and subscribes to SizeChanged, so
 * each resize reruns the same width comparison.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls.AutoTooltip
{
    public class TextBlockAutoToolTip : TextBlock
    {
        public static readonly DependencyProperty AutoToolTipProperty =
            DependencyProperty.Register("AutoToolTip", typeof(bool), typeof(TextBlockAutoToolTip),
                new PropertyMetadata(false, AutoToolTipPropertyChangedEx));

        public bool AutoToolTip
        {
            get => (bool)GetValue(AutoToolTipProperty);
            set => SetValue(AutoToolTipProperty, value);
        }

        private static void AutoToolTipPropertyChangedEx(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TextBlock textBlock))
            {
                return;
            }

            if (!e.NewValue.Equals(true))
            {
                return;
            }

            textBlock.TextTrimming = TextTrimming.CharacterEllipsis;

            CalculateAutoToolTip(textBlock);

            textBlock.SizeChanged += TextBlockSizeChangedEx;
        }

        private static void TextBlockSizeChangedEx(object sender, SizeChangedEventArgs e)
        {
            if (!(sender is TextBlock textBlock))
            {
                return;
            }

            CalculateAutoToolTip(textBlock);
        }

        private static void CalculateAutoToolTip(TextBlock textBlock)
        {
            // Measuring with infinite space gives the width the whole text needs without trimming.
            // For example, text needing 180 against an ActualWidth of 120 gets a tooltip, while an
            // ActualWidth of 180 or more clears it.
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var width = textBlock.DesiredSize.Width;

            if (textBlock.ActualWidth < width)
            {
                ToolTipService.SetToolTip(textBlock, textBlock.Text);
            }
            else
            {
                ToolTipService.SetToolTip(textBlock, null);
            }
        }
    }
}
