/*
 * Holds the font-color settings edited in the color dialog as WPF dependency properties. The
 * constructor loads them from ConfigurationManager.Conf, OnOk writes them back and sets
 * DialogResult to true, and OnCancel only sets it to false. The five edited colors feed more
 * configuration slots than five. On save, each one is copied into a group of Color fields, so the
 * members of each group always end up equal. The Ok and Cancel commands simply forward to these
 * two methods and ignore their parameter.
 */
using System.Windows;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class ColorConfigViewModel : DependencyObject
    {
        /// <summary>
        /// Has no default metadata, so it is null until OnOk sets it to true or OnCancel sets it to
        /// false; the tri-state value tells "not yet decided" apart from either outcome.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register(
          "DialogResult", typeof(bool?), typeof(ColorConfigViewModel));

        public bool? DialogResult
        {
            get
            {
                return (bool?)GetValue(DialogResultProperty);
            }
            set
            {
                SetValue(DialogResultProperty, value);
            }
        }

        /// <summary>
        /// The metadata default of true only applies until the constructor overwrites it with the
        /// configured value.
        /// </summary>
        public static readonly DependencyProperty UseDefaultColorsProperty = DependencyProperty.Register(
          "UseDefaultColors", typeof(bool), typeof(ColorConfigViewModel), new UIPropertyMetadata(true));

        public bool UseDefaultColors
        {
            get
            {
                return (bool)GetValue(UseDefaultColorsProperty);
            }
            set
            {
                SetValue(UseDefaultColorsProperty, value);
            }
        }

        public static readonly DependencyProperty Color1Property = DependencyProperty.Register(
          "Color1", typeof(Color), typeof(ColorConfigViewModel));

        public Color Color1
        {
            get
            {
                return (Color)GetValue(Color1Property);
            }
            set
            {
                SetValue(Color1Property, value);
            }
        }

        public static readonly DependencyProperty Color2Property = DependencyProperty.Register(
          "Color2", typeof(Color), typeof(ColorConfigViewModel));

        public Color Color2
        {
            get
            {
                return (Color)GetValue(Color2Property);
            }
            set
            {
                SetValue(Color2Property, value);
            }
        }

        public static readonly DependencyProperty Color3Property = DependencyProperty.Register(
          "Color3", typeof(Color), typeof(ColorConfigViewModel));

        public Color Color3
        {
            get
            {
                return (Color)GetValue(Color3Property);
            }
            set
            {
                SetValue(Color3Property, value);
            }
        }

        public static readonly DependencyProperty Color4Property = DependencyProperty.Register(
          "Color4", typeof(Color), typeof(ColorConfigViewModel));

        public Color Color4
        {
            get
            {
                return (Color)GetValue(Color4Property);
            }
            set
            {
                SetValue(Color4Property, value);
            }
        }

        public static readonly DependencyProperty Color5Property = DependencyProperty.Register(
          "Color5", typeof(Color), typeof(ColorConfigViewModel));

        public Color Color5
        {
            get
            {
                return (Color)GetValue(Color5Property);
            }
            set
            {
                SetValue(Color5Property, value);
            }
        }

        public RelayCommand ButtonOkCommand { get; private set; }
        public RelayCommand ButtonCancelCommand { get; private set; }

        public ColorConfigViewModel()
        {
            // The command parameter is discarded; both commands run unconditionally, because
            // RelayCommand gets no can-execute check here.
            ButtonOkCommand = new RelayCommand((param) => OnOk());
            ButtonCancelCommand = new RelayCommand((param) => OnCancel());

            //Init colors
            UseDefaultColors = ConfigurationManager.Conf.UseDefaultFontColors;
            // Strings are parsed with WPF's ColorConverter, so hex forms such as "#FF0A141E" and
            // named colors are accepted. A string it cannot parse makes the constructor throw.
            Color1 = (Color)ColorConverter.ConvertFromString(ConfigurationManager.Conf.Color1);
            Color2 = (Color)ColorConverter.ConvertFromString(ConfigurationManager.Conf.Color2);
            Color3 = (Color)ColorConverter.ConvertFromString(ConfigurationManager.Conf.Color3);
            // Color4 and Color5 are loaded from Color13 and Color19, the same slots OnOk stores
            // them in, so a save followed by a reload round-trips.
            Color4 = (Color)ColorConverter.ConvertFromString(ConfigurationManager.Conf.Color13);
            Color5 = (Color)ColorConverter.ConvertFromString(ConfigurationManager.Conf.Color19);
        }

        public void OnOk()
        {
            // Color.ToString produces "#AARRGGBB". For example, opaque R=10, G=20, B=30 becomes
            // "#FF0A141E", which the constructor's ColorConverter parses back to the same color.
            ConfigurationManager.Conf.UseDefaultFontColors = UseDefaultColors;
            ConfigurationManager.Conf.Color1 = Color1.ToString();
            // Each copy reads back the value just written, so the order matters. Color1 must be
            // stored before Color15 and Color17 copy it, and the same holds for 2 into 16, 3 into
            // 9, and 13 into 14 and 18.
            ConfigurationManager.Conf.Color15 = ConfigurationManager.Conf.Color1;
            ConfigurationManager.Conf.Color17 = ConfigurationManager.Conf.Color1;
            ConfigurationManager.Conf.Color2 = Color2.ToString();
            ConfigurationManager.Conf.Color16 = ConfigurationManager.Conf.Color2;
            ConfigurationManager.Conf.Color3 = Color3.ToString();
            ConfigurationManager.Conf.Color9 = ConfigurationManager.Conf.Color3;
            ConfigurationManager.Conf.Color13 = Color4.ToString();
            ConfigurationManager.Conf.Color14 = ConfigurationManager.Conf.Color13;
            ConfigurationManager.Conf.Color18 = ConfigurationManager.Conf.Color13;
            ConfigurationManager.Conf.Color19 = Color5.ToString();
            
            // The warning is shown only after every value has been stored, and DialogResult is set
            // after this call returns.
            VmsDialogs.ShowWarning(Resource1.ClientConfigNeedRestartDesc + " " +
                                   Resource1.ClientConfigSettingsChanged, null, null);
            
            DialogResult = true;
        }

        public void OnCancel()
        {
            // Configuration is left untouched; edits made on the view model's properties are
            // simply not written back.
            DialogResult = false;
        }
    }
}
