/*
 * Lists each public static color property of the WPF Colors class as a name and value pair, built
 * on the first request and cached for later calls.
 */
namespace SolneDor.Controls
{
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows.Media;

    /// <summary>
    /// A predefined color together with its name.
    /// </summary>
    public class ColorWithName
    {
        /// <summary>
        /// Stays null until the first GetAvailableColors call fills it.
        /// </summary>
        private static List<ColorWithName> AvailableColors;

        public string Name { get; }

        public Color Color { get; }

        private ColorWithName(string name, Color color)
        {
            Name = name;
            Color = color;
        }

        /// <summary>
        /// Returns all predefined colors of <see cref="Colors"/>.
        /// </summary>
        public static IEnumerable<ColorWithName> GetAvailableColors()
        {
            if (AvailableColors == null)
            {
                AvailableColors = new List<ColorWithName>();
                foreach (PropertyInfo colorProperty in typeof(Colors).GetProperties(BindingFlags.Static | BindingFlags.Public))
                {
                    // The name is the property name, so each entry matches its Colors member;
                    // later calls return this same list.
                    Color color = (Color)colorProperty.GetValue(null, null);
                    AvailableColors.Add(new ColorWithName(colorProperty.Name, color));
                }
            }
            return AvailableColors;
        }
    }
}
