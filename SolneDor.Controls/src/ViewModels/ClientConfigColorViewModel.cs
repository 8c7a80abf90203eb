/*
 * WPF dependency object that edits the grid background colour, the default-font-colour switch and
 * five font colours. The constructor loads each value from ConfigurationManager.Conf, parsing the
 * stored colour strings with ColorConverter. OnOk writes back every value whose text differs from
 * the stored one and copies some of them into further colour entries. It sets NeedsRestart when
 * anything was written, so the flag is meaningful only after OnOk.
 */
using System;
using System.Windows;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels
{
    public class ClientConfigColorViewModel : DependencyObject
    {
        /// <summary>
        /// Plain public field, not a dependency property, so bindings get no change notification
        /// for it; each OnOk call recomputes it from scratch.
        /// </summary>
        public bool NeedsRestart = false;

        public Color GridObjectBackgroundColor
        {
            get
            {
                return (Color)this.GetValue(GridObjectBackgroundColorProperty);
            }
            set
            {
                SetValue(GridObjectBackgroundColorProperty, value);
            }
        }

        /// <summary>
        /// Registered without default metadata; the constructor always assigns the configured
        /// value.
        /// </summary>
        public static readonly DependencyProperty GridObjectBackgroundColorProperty =
            DependencyProperty.Register("GridObjectBackgroundColor",
            typeof(Color), typeof(ClientConfigColorViewModel));

        public bool UseDefaultFontColors
        {
            get
            {
                return (bool)this.GetValue(UseDefaultFontColorsProperty);
            }
            set
            {
                SetValue(UseDefaultFontColorsProperty, value);
            }
        }

        /// <summary>
        /// Defaults to true through its metadata, though the constructor overwrites it with the
        /// configured value.
        /// </summary>
        public static readonly DependencyProperty UseDefaultFontColorsProperty =
            DependencyProperty.Register("UseDefaultFontColors",
            typeof(bool), typeof(ClientConfigColorViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// FontColor1 to FontColor3 map to the configuration keys Color1 to Color3, while
        /// FontColor4 and FontColor5 map to Color13 and Color19, the same keys OnOk compares
        /// against.
        /// </summary>
        public Color FontColor1
        {
            get
            {
                return (Color)this.GetValue(FontColor1Property);
            }
            set
            {
                SetValue(FontColor1Property, value);
            }
        }

        public static readonly DependencyProperty FontColor1Property =
            DependencyProperty.Register("FontColor1",
            typeof(Color), typeof(ClientConfigColorViewModel));

        public Color FontColor2
        {
            get
            {
                return (Color)this.GetValue(FontColor2Property);
            }
            set
            {
                SetValue(FontColor2Property, value);
            }
        }

        public static readonly DependencyProperty FontColor2Property =
            DependencyProperty.Register("FontColor2",
            typeof(Color), typeof(ClientConfigColorViewModel));

        public Color FontColor3
        {
            get
            {
                return (Color)this.GetValue(FontColor3Property);
            }
            set
            {
                SetValue(FontColor3Property, value);
            }
        }

        public static readonly DependencyProperty FontColor3Property =
            DependencyProperty.Register("FontColor3",
            typeof(Color), typeof(ClientConfigColorViewModel));

        public Color FontColor4
        {
            get
            {
                return (Color)this.GetValue(FontColor4Property);
            }
            set
            {
                SetValue(FontColor4Property, value);
            }
        }

        public static readonly DependencyProperty FontColor4Property =
            DependencyProperty.Register("FontColor4",
            typeof(Color), typeof(ClientConfigColorViewModel));

        public Color FontColor5
        {
            get
            {
                return (Color) this.GetValue(FontColor5Property);
            }
            set
            {
                SetValue(FontColor5Property, value);
            }
        }

        public static readonly DependencyProperty FontColor5Property =
            DependencyProperty.Register("FontColor5",
            typeof(Color), typeof(ClientConfigColorViewModel));

        public ClientConfigColorViewModel()
        {
            NeedsRestart = false;
            // configuration Value
            UseDefaultFontColors = ConfigurationManager.Conf.UseDefaultFontColors;
            // Each stored string is parsed by ColorConverter, so a value it cannot parse makes the
            // constructor throw.
            GridObjectBackgroundColor = (Color)ColorConverter.ConvertFromString(ConfigurationManager.Conf.GridElementBackgroundColorAsHtml);
            FontColor1 = (Color)ColorConverter.ConvertFromString(ConfigurationManager.Conf.Color1);
            FontColor2 = (Color)ColorConverter.ConvertFromString(ConfigurationManager.Conf.Color2);
            FontColor3 = (Color)ColorConverter.ConvertFromString(ConfigurationManager.Conf.Color3);
            FontColor4 = (Color)ColorConverter.ConvertFromString(ConfigurationManager.Conf.Color13);
            FontColor5 = (Color)ColorConverter.ConvertFromString(ConfigurationManager.Conf.Color19);
        }

        /// <summary>
        /// Each setting is checked on its own, so NeedsRestart ends true if any one differs and
        /// false if none does. No block compares a key that an earlier block writes, so the order
        /// of the checks does not change the result.
        /// </summary>
        public void OnOk()
        {
            // seting flag. user has clicked ok. this will required for restart
            NeedsRestart = false;

            // The comparison is on text, ignoring case, against Color.ToString, which yields
            // #AARRGGBB here. A stored value in another notation, such as #ff0000 against
            // #FFFF0000, therefore counts as a change, is rewritten in that form and sets
            // NeedsRestart.
            if (!string.Equals(ConfigurationManager.Conf.GridElementBackgroundColorAsHtml, GridObjectBackgroundColor.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                NeedsRestart = true;
                ConfigurationManager.Conf.GridElementBackgroundColorAsHtml = GridObjectBackgroundColor.ToString();
            }

            if (ConfigurationManager.Conf.UseDefaultFontColors != UseDefaultFontColors)
            {
                NeedsRestart = true;
                // Switching the default font colours on or off also flags a restart, just like a
                // colour change.
                ConfigurationManager.Conf.UseDefaultFontColors = UseDefaultFontColors;
            }

            if (!string.Equals(ConfigurationManager.Conf.Color1, FontColor1.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                NeedsRestart = true;
                // The mirror keys are written only when Color1 itself changed, so mirrors that
                // already differ stay as they are while Color1 is unchanged.
                ConfigurationManager.Conf.Color1 = FontColor1.ToString();

                // automatically set the same color values for the previous VMS versions
                // for backward compatibility
                ConfigurationManager.Conf.Color15 = ConfigurationManager.Conf.Color1;
                ConfigurationManager.Conf.Color17 = ConfigurationManager.Conf.Color1;
            }

            if (!string.Equals(ConfigurationManager.Conf.Color2, FontColor2.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                NeedsRestart = true;
                ConfigurationManager.Conf.Color2 = FontColor2.ToString();

                // automatically set the same color values for the previous VMS versions
                // for backward compatibility
                ConfigurationManager.Conf.Color16 = ConfigurationManager.Conf.Color2;
            }

            if (!string.Equals(ConfigurationManager.Conf.Color3, FontColor3.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                NeedsRestart = true;
                ConfigurationManager.Conf.Color3 = FontColor3.ToString();

                // automatically set the same color values for the previous VMS versions
                // for backward compatibility
                ConfigurationManager.Conf.Color9 = ConfigurationManager.Conf.Color3;
            }

            if (!string.Equals(ConfigurationManager.Conf.Color13, FontColor4.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                NeedsRestart = true;
                // Color13 backs FontColor4, and Color14 and Color18 receive the same value as its
                // mirrors.
                ConfigurationManager.Conf.Color13 = FontColor4.ToString();

                // automatically set the same color values for the previous VMS versions
                // for backward compatibility
                ConfigurationManager.Conf.Color14 = ConfigurationManager.Conf.Color13;
                ConfigurationManager.Conf.Color18 = ConfigurationManager.Conf.Color13;
            }

            // Color19 backs FontColor5 and has no mirror keys.
            if (!string.Equals(ConfigurationManager.Conf.Color19, FontColor5.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                NeedsRestart = true;
                ConfigurationManager.Conf.Color19 = FontColor5.ToString();
            }
        }

    }
}
