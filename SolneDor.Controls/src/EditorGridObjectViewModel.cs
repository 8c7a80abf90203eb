/*
 * View model for one cell of the editor grid, with its position and spans in grid units, a
 * background image and a border thickness held as WPF dependency properties for binding. Selection
 * has no field of its own: IsSelected reads and writes BorderThickness, so the visible border is
 * the selection state. Mouse calls from the cell's view go to the owning EditorGridLayerViewModel
 * with this cell as argument.
 */
using System.Windows;
using SolneDor.ImageResources;

namespace SolneDor.Controls
{
	public class EditorGridObjectViewModel : DependencyObject
	{
		#region Internal -----------------------------------------------------------------------------------------------

		#region Fields:

		private EditorGridLayerViewModel _layerViewModel;

		#endregion

		#region Properties:

		public static readonly DependencyProperty BackgroundImageIDProperty = DependencyProperty.Register("BackgroundImageID", typeof (ImageIdentifier), typeof (EditorGridObjectViewModel), new UIPropertyMetadata(ImageIdentifier.Empty));
		public ImageIdentifier BackgroundImageID
		{
			get
			{
				return (ImageIdentifier)GetValue(BackgroundImageIDProperty);
			}
			set
			{
				SetValue(BackgroundImageIDProperty, value);
			}
		}

		/// <summary>
		/// Indices and spans are doubles so the layer can build WPF Rect values from them directly;
		/// the constructor stores whole numbers, and callers cast back to int.
		/// </summary>
		public static readonly DependencyProperty RowIndexProperty = DependencyProperty.Register("RowIndex", typeof (double), typeof (EditorGridObjectViewModel), new UIPropertyMetadata());
		public double RowIndex
		{
			get
			{
				return (double)GetValue(RowIndexProperty);
			}
			set
			{
				SetValue(RowIndexProperty, value);
			}
		}

		public static readonly DependencyProperty ColumIndexProperty = DependencyProperty.Register("ColumIndex", typeof (double), typeof (EditorGridObjectViewModel), new UIPropertyMetadata());
		public double ColumIndex
		{
			get
			{
				return (double)GetValue(ColumIndexProperty);
			}
			set
			{
				SetValue(ColumIndexProperty, value);
			}
		}

		public static readonly DependencyProperty ColumSpanProperty = DependencyProperty.Register("ColumSpan", typeof (double), typeof (EditorGridObjectViewModel), new UIPropertyMetadata());
		public double ColumSpan
		{
			get
			{
				return (double)GetValue(ColumSpanProperty);
			}
			set
			{
				SetValue(ColumSpanProperty, value);
			}
		}

		public static readonly DependencyProperty RowSpanProperty = DependencyProperty.Register("RowSpan", typeof (double), typeof (EditorGridObjectViewModel), new UIPropertyMetadata());
		public double RowSpan
		{
			get
			{
				return (double)GetValue(RowSpanProperty);
			}
			set
			{
				SetValue(RowSpanProperty, value);
			}
		}

		public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof (double), typeof (EditorGridObjectViewModel), new UIPropertyMetadata());
		public double BorderThickness
		{
			get
			{
				return (double)GetValue(BorderThicknessProperty);
			}
			set
			{
				SetValue(BorderThicknessProperty, value);
			}
		}

		#endregion

		#endregion

		#region public -------------------------------------------------------------------------------------------------

		#region Properties

		/// <summary>
		/// True whenever BorderThickness is above 0; setting it writes 5 or 0. Anything that sets
		/// BorderThickness directly therefore also changes the selection seen by the layer's drag,
		/// join and split code.
		/// </summary>
		public bool IsSelected
		{
			get
			{
				return BorderThickness > 0;
			}
			set
			{
				if (value)
				{
					BorderThickness = 5;
				}
				else
				{
					BorderThickness = 0;
				}
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Parameters run row, column, row span, column span, and the layer's AddControls, join and
		/// split calls follow this order. The layer reference is kept only for forwarding mouse
		/// events.
		/// </summary>
		public EditorGridObjectViewModel(int rowIndex, int columIndex, int rowSpan, int columSpan, EditorGridLayerViewModel layerViewModel)
		{
			this.RowIndex = rowIndex;
			this.ColumIndex = columIndex;
			this.ColumSpan = columSpan;
			this.RowSpan = rowSpan;

			_layerViewModel = layerViewModel;

			BackgroundImageID = new ImageIdentifier
										{
											InstallationID = System.Guid.Empty,
											MediaID = 11004,
											Size = 800
										};
		}

		#endregion

		#region Methods

		public void OnMouseDown()
		{
			// Passes this cell along so the layer knows which cell started or continues the drag.
			_layerViewModel.OnMouseDown(this);
		}

		public void OnMouseMove()
		{
			_layerViewModel.OnMouseMove(this);
		}

		public void OnMouseUp()
		{
			_layerViewModel.OnMouseUp(this);
		}

		#endregion

		#endregion
	}
}
