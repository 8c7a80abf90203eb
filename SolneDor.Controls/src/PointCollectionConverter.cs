/*
 * One-way WPF value converter that copies an ObservableCollection of Point into a new
 * PointCollection so a binding can supply shape points.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace SolneDor.Controls
{
	public class PointCollectionConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The exact type comparison rejects subclasses of ObservableCollection, and any other
			// value or target type yields null.
			if ((value != null && value.GetType() == typeof(ObservableCollection<Point>) && targetType == typeof(PointCollection)))
			{
				PointCollection pc = new PointCollection();

				foreach (Point p in (value as ObservableCollection<Point>))
				{
					pc.Add(p);
				}

				return pc;
			}

			return null;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
