namespace SolneDor.Controls
{
	using System.Windows;
	using System.Windows.Data;

	/// <summary>
	/// Contains the information for GridViewColumns
	/// </summary>
	public class GridViewColumnInfo
	{
		#region Constructors (1) 

		/// <summary>
		/// Initializes a new instance of the <see cref="GridViewColumnInfo"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public GridViewColumnInfo(int id)
		{
			// Id is set only here; the other properties are filled in after construction.
			this.Id = id;
		}

		#endregion Constructors 

		#region Public Properties (6) 

		/// <summary>
		/// Returns the binding
		/// </summary>
		public Binding Binding { get; set; }

		/// <summary>
		/// Returns the header string
		/// </summary>
		public string Header { get; set; }

		/// <summary>
		/// Returns the id
		/// </summary>
		public int Id { get; private set; }

		/// <summary>
		/// Returns true, if the column has to be visible
		/// </summary>
		public bool IsVisible { get; set; }

		/// <summary>
		/// Returns the SortBehaviourBinding
		/// </summary>
		public string SortBehaviourBinding { get; set; }

		/// <summary>
		/// Gets or sets the data template.
		/// </summary>
		/// <value>The cell template.</value>
		public DataTemplate CellTemplate { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is range dependant.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is range dependant; otherwise, <c>false</c>.
		/// </value>
		public bool IsRangeDependant { get; set; }

		#endregion Public Properties 
	}
} // namespace SolneDor.Controls
