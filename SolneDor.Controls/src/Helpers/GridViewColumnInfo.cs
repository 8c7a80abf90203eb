using System.Windows;
using System.Windows.Data;

namespace SolneDor.Controls.Helpers
{
  /// <summary>
	///   class for storing necessary informations about grid columns
	/// </summary>
	public class GridViewColumnInfo
  {
    #region Public properties

    /// <summary>
    ///   id of column
    /// </summary>
    public int Id { get; private set; }

    /// <summary>
    ///   header text
    /// </summary>
    public string Header { get; set; }

    /// <summary>
    ///   binding of column
    /// </summary>
    public Binding Binding { get; set; }

    /// <summary>
    /// Cell template for the column; nothing in this class chooses between it and Binding.
    /// </summary>
    public DataTemplate CellTemplate { get; set; }

    /// <summary>
    ///   Binding for sort behaviors
    /// </summary>
    public string SortBehaviourBinding { get; set; }

    /// <summary>
    /// Defaults to false, so a new column stays hidden until this is set.
    /// </summary>
    public bool IsVisible { get; set; }

    #endregion

    #region Constructor

    /// <summary>
    ///   constructor for grid view column information
    /// </summary>
    /// <param name="id">the id</param>
    public GridViewColumnInfo (int id) => Id = id;

    /// <summary>
    /// Plain flag with no logic in this class; it defaults to false.
    /// </summary>
    public bool IsRangeDependant { get; set; }

    #endregion
  }
}
