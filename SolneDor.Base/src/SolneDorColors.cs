/*
 * Fixed palette of opaque colours: a bright set, a faded set and one further colour. Each property
 * builds a new Color on every read. GetColorCollection gathers the colours by reflection, so any
 * public static property added here joins the collection without further changes.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media;

namespace SolneDor.Base
{
	public sealed class SolneDorColors
	{
		/// <summary>
		/// Values are red, green and blue bytes in that order; FromRgb sets alpha to 255.
		/// </summary>
		public static Color Yellow { get { return Color.FromRgb(255, 231, 0); } }
		public static Color LightGreen { get { return Color.FromRgb(176, 215, 62); } }
		public static Color Green { get { return Color.FromRgb(0, 142, 20); } }
		public static Color Turquoise { get { return Color.FromRgb(53, 135, 121); } }
		public static Color LightBlue { get { return Color.FromRgb(0, 175, 206); } }
		public static Color Blue { get { return Color.FromRgb(23, 84, 164); } }
		public static Color Purple { get { return Color.FromRgb(125, 31, 105); } }
		public static Color Pink { get { return Color.FromRgb(215, 0, 132); } }
		public static Color Red { get { return Color.FromRgb(214, 0, 0); } }
		public static Color Orange { get { return Color.FromRgb(237, 128, 43); } }

		public static Color FadedYellow { get { return Color.FromRgb(230, 225, 169); } }
		public static Color FadedLightGreen { get { return Color.FromRgb(213, 223, 188); } }
		public static Color FadedGreen { get { return Color.FromRgb(158, 193, 163); } }
		public static Color FadedTurquoise { get { return Color.FromRgb(176, 195, 193); } }
		public static Color FadedLightBlue { get { return Color.FromRgb(166, 207, 213); } }
		public static Color FadedBlue { get { return Color.FromRgb(167, 182, 201); } }
		public static Color FadedPurple { get { return Color.FromRgb(190, 167, 185); } }
		public static Color FadedPink { get { return Color.FromRgb(217, 166, 197); } }
		public static Color FadedRed { get { return Color.FromRgb(216, 166, 165); } }
		public static Color FadedOrange { get { return Color.FromRgb(228, 38, 143); } }

		public static Color LanratraPetrol { get { return Color.FromRgb(30, 175, 157); } }

		public static IEnumerable<Color> GetColorCollection()
		{
			var colorCollection = new List<Color>();
			// Picks up every public static property, 21 here, in reflection order, which does not
			// promise declaration order. A public static property of another type would make the
			// cast below throw InvalidCastException.
			var colors = typeof(SolneDorColors).GetProperties(BindingFlags.Public | BindingFlags.Static);
			foreach (var color in colors)
			{
				colorCollection.Add((Color)color.GetValue(null, null));
			}
			return colorCollection;
		}
	}
}
