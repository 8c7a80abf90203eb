/*
 * Holds up to seven column widths as bindable WPF dependency properties and reaches them by index
 * through parallel setter and getter delegate arrays. The constructor builds both arrays in column
 * order. Init then fills each column from a persisted width if that width is positive, or else
 * from the default. GetWidths reads back the current values, including any changes made through
 * bindings. Before Init runs, the column count is zero, so GetWidths returns an empty array.
 */
using System;
using System.Windows;

namespace SolneDor.Controls
{
  /// <summary>
  /// Column widths view model for master detail view models based on granted authority master detail
  /// </summary>
  public class ColumnWidthsViewModel : DependencyObject
  {
    /// <summary>
    /// Each width defaults to 0, and Init treats 0 as "use the default width".
    /// </summary>
    public static readonly DependencyProperty Column01Property =
        DependencyProperty.Register("Column01", typeof(int), typeof(ColumnWidthsViewModel), new UIPropertyMetadata(0));

    public static readonly DependencyProperty Column02Property =
        DependencyProperty.Register("Column02", typeof(int), typeof(ColumnWidthsViewModel), new UIPropertyMetadata(0));

    public static readonly DependencyProperty Column03Property =
        DependencyProperty.Register("Column03", typeof(int), typeof(ColumnWidthsViewModel), new UIPropertyMetadata(0));

    public static readonly DependencyProperty Column04Property =
        DependencyProperty.Register("Column04", typeof(int), typeof(ColumnWidthsViewModel), new UIPropertyMetadata(0));

    public static readonly DependencyProperty Column05Property =
        DependencyProperty.Register("Column05", typeof(int), typeof(ColumnWidthsViewModel), new UIPropertyMetadata(0));

    public static readonly DependencyProperty Column06Property =
        DependencyProperty.Register("Column06", typeof(int), typeof(ColumnWidthsViewModel), new UIPropertyMetadata(0));

    public static readonly DependencyProperty Column07Property =
        DependencyProperty.Register("Column07", typeof(int), typeof(ColumnWidthsViewModel), new UIPropertyMetadata(0));

    /// <summary>
    /// Index i of each array reaches Column0(i+1), so only indices 0 to 6 exist.
    /// </summary>
    private Action<int>[] SetColumnWidth;
    private Func<int>[] GetColumnWidth;
    /// <summary>
    /// Set by Init and read by GetWidths to limit both loops to the columns actually in use.
    /// </summary>
    private int NumberOfColumns;

    public int Column01
    {
      get { return (int)GetValue(Column01Property); }
      set { SetValue(Column01Property, value); }
    }

    public int Column02
    {
      get { return (int)GetValue(Column02Property); }
      set { SetValue(Column02Property, value); }
    }

    public int Column03
    {
      get { return (int)GetValue(Column03Property); }
      set { SetValue(Column03Property, value); }
    }

    public int Column04
    {
      get { return (int)GetValue(Column04Property); }
      set { SetValue(Column04Property, value); }
    }

    public int Column05
    {
      get { return (int)GetValue(Column05Property); }
      set { SetValue(Column05Property, value); }
    }

    public int Column06
    {
      get { return (int)GetValue(Column06Property); }
      set { SetValue(Column06Property, value); }
    }

    public int Column07
    {
      get { return (int)GetValue(Column07Property); }
      set { SetValue(Column07Property, value); }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ColumnWidthsViewModel"/> class.
    /// </summary>
    public ColumnWidthsViewModel()
    {
      // The order of the delegates fixes which column each array index means; Init and GetWidths
      // both depend on it.
      SetColumnWidth = new[]{
       new Action<int>(i=>Column01 = i),
       new Action<int>(i=>Column02= i),
       new Action<int>(i=>Column03= i),
       new Action<int>(i=>Column04= i),
       new Action<int>(i=>Column05= i),
       new Action<int>(i=>Column06= i),
       new Action<int>(i=>Column07= i)
      };

      GetColumnWidth = new[]{
       new Func<int>(()=>Column01),
       new Func<int>(()=>Column02),
       new Func<int>(()=>Column03),
       new Func<int>(()=>Column04),
       new Func<int>(()=>Column05),
       new Func<int>(()=>Column06),
       new Func<int>(()=>Column07)
      };
    }

    /// <summary>
    /// Initializes with the specified ui model and the default column widths
    /// </summary>
    /// <param name="numberOfColumns">Nr merged ui model and default column widths</param>
    /// <param name="model">Definition from persitence (User settings)</param>
    /// <param name="defaultColumnWidths">Definition from columns (c# view)</param>
    public void Init(int numberOfColumns, int[] model, int[] defaultColumnWidths)
    {
      // numberOfColumns must be at most seven, the length of the delegate arrays.
      NumberOfColumns = numberOfColumns;
      for (int i = 0; i < numberOfColumns; i++)
      {
        // Falls back to the default when there is no model, when the model is shorter than i, or
        // when the model value is not positive. For example, with numberOfColumns 3, model {120,
        // 0} and defaults {80, 90, 100}, the columns become 120, 90 and 100. defaultColumnWidths
        // therefore needs an entry for every column that falls back.
        if (i >= numberOfColumns || model == null || model.Length <= i || (model[i] <= 0))
          SetColumnWidth[i](defaultColumnWidths[i]);
        else
          SetColumnWidth[i](model[i]);
      }
    }

    /// <summary>
    /// Gets the widths of the columns (ordering matters for output)
    /// </summary>
    /// <returns></returns>
    public int[] GetWidths()
    {
      // The length of the result matches the count given to Init, not seven.
      int[] result = new int[NumberOfColumns];
      for (int i = 0; i < NumberOfColumns; i++)
      {
        result[i] = GetColumnWidth[i]();
      }

      return result;
    }
  }
}
