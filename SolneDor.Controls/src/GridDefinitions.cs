using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Gives a Grid as many equal rows and columns as its Rows and Columns say, again each time they change (the tile
    /// panel of a layer, the cells of the layout editor); AutoRowBelow adds a row sized to its content below them.
    /// </summary>
    public static class GridDefinitions
    {
        public static readonly DependencyProperty RowsProperty = DependencyProperty.RegisterAttached(
            "Rows", typeof(int), typeof(GridDefinitions), new PropertyMetadata(0, OnLayoutChanged));

        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.RegisterAttached(
            "Columns", typeof(int), typeof(GridDefinitions), new PropertyMetadata(0, OnLayoutChanged));

        public static readonly DependencyProperty AutoRowBelowProperty = DependencyProperty.RegisterAttached(
            "AutoRowBelow", typeof(bool), typeof(GridDefinitions), new PropertyMetadata(false, OnLayoutChanged));

        public static int GetRows(DependencyObject grid) => (int)grid.GetValue(RowsProperty);

        public static void SetRows(DependencyObject grid, int value) => grid.SetValue(RowsProperty, value);

        public static int GetColumns(DependencyObject grid) => (int)grid.GetValue(ColumnsProperty);

        public static void SetColumns(DependencyObject grid, int value) => grid.SetValue(ColumnsProperty, value);

        public static bool GetAutoRowBelow(DependencyObject grid) => (bool)grid.GetValue(AutoRowBelowProperty);

        public static void SetAutoRowBelow(DependencyObject grid, bool value) => grid.SetValue(AutoRowBelowProperty, value);

        private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (Grid)d;
            grid.RowDefinitions.Clear();
            grid.ColumnDefinitions.Clear();
            for (int row = 0; row < GetRows(grid); row++)
            {
                grid.RowDefinitions.Add(new RowDefinition());
            }
            if (GetAutoRowBelow(grid))
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            for (int column = 0; column < GetColumns(grid); column++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }
        }
    }
}
