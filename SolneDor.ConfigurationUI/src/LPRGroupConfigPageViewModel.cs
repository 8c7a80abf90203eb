/*
 * Edits one license plate group's enabled flag, name, XML export flag and display text and
 * background colours, and checks its name before saving. UpdateViewModel fills MyColors with each
 * public static Colors property, then UpdateGUI copies the group's values in, and UpdateEntity
 * writes them back to the same group object. Both colours are held as plain Color fields. The
 * selected list entries are rebuilt from MyColors on every read through NamedColor, which the
 * global settings page also calls.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Media;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.ConfigurationUI
{
    public class LPRGroupConfigPageViewModel : ConfigPageViewModel
    {
        private string _name;
        private bool _xmlExportEnabled;

        /// <summary>
        /// These defaults are used until UpdateGUI copies in the group's colours.
        /// </summary>
        private Color _selectedTextColor = Colors.Black;
        private Color _selectedBackgroundColor = Colors.White;

        public ObservableCollection<KeyValuePair<string, Color>> MyColors { get; }

        public KeyValuePair<string, Color> SelectedTextColor
        {
            // The MyColors entry of the colour, which the colour list shows as selected; a colour
            // that no entry has is keyed by its ARGB text.
            get { return NamedColor(MyColors, _selectedTextColor); }
            set
            {
                // Only Value is compared and stored, and the Key passed in is dropped. A later
                // read therefore returns the name found in MyColors, not the one the caller
                // supplied.
                if (value.Value != this._selectedTextColor)
                {
                    this._selectedTextColor = value.Value;

                    this.OnPropertyChanged(false, "SelectedTextColor");
                }
            }
        }

        public KeyValuePair<string, Color> SelectedBackgroundColor
        {
            get { return NamedColor(MyColors, _selectedBackgroundColor); }
            set
            {
                if (value.Value != this._selectedBackgroundColor)
                {
                    this._selectedBackgroundColor = value.Value;

                    this.OnPropertyChanged(false, "SelectedBackgroundColor");
                }
            }
        }

        /// <summary>
        /// Returns the first entry whose colour matches, so where two names share one colour value,
        /// the earlier entry in the sequence wins. With no match, FirstOrDefault yields a pair
        /// whose Key is null, and a pair keyed by Color.ToString is returned instead, such as
        /// "#FF123456". An empty MyColors always gives that ARGB key.
        /// </summary>
        internal static KeyValuePair<string, Color> NamedColor(IEnumerable<KeyValuePair<string, Color>> colors, Color color)
        {
            var named = colors.FirstOrDefault(c => c.Value == color);
            return named.Key != null ? named : new KeyValuePair<string, Color>(color.ToString(), color);
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;

                    this.OnPropertyChanged(false, "Name");
                }
            }
        }

        public bool XmlExportEnabled
        {
            get { return _xmlExportEnabled; }
            set
            {
                if (value != _xmlExportEnabled)
                {
                    _xmlExportEnabled = value;

                    this.OnPropertyChanged(false, "XmlExportEnabled");
                }
            }
        }

        /// <summary>
        /// This is a direct cast, so a layer entity of any other type throws InvalidCastException
        /// on each use.
        /// </summary>
        private LicensePlateGroup LprGroup => (LicensePlateGroup)this.LayerHeavyweightEntity;

        public LPRGroupConfigPageViewModel()
        {
            this.PageCaption = Resource1.Common_General;
            MyColors = new ObservableCollection<KeyValuePair<string, Color>>();
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            this.IgnoreModified = true;

            // MyColors is filled before UpdateGUI so that reads of the colour properties raised by
            // UpdateGUI find their named entries rather than falling back to ARGB keys.
            this.InitColors();
            this.UpdateGUI();

            this.IgnoreModified = false;
        }

        public override void UpdateGUI()
        {
            base.UpdateGUI();

            this.IsEnabled = ((HeavyweightEntity)this.LprGroup).Enabled;
            this.Name = ((HeavyweightEntity)this.LprGroup).Name;
            this.XmlExportEnabled = this.LprGroup.XmlExportEnabled;

            // These are fallbacks for a stored colour that equals no Colors property. A back
            // colour of #FF123456 leaves backcolor White, named "#FFFFFFFF". The loop does not
            // stop at a match, so the last matching property's name is taken.
            Color backcolor = Colors.White;
            Color textcolor = Colors.Black;
            var black = Colors.Black.ToString();
            var white = Colors.White.ToString();

            foreach (var prop in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Color color = (Color)prop.GetValue(null, null);
                if (color.Equals(this.LprGroup.DisplayBackColor))
                {
                    backcolor = color;
                    white = prop.Name;
                }
                if (color.Equals(this.LprGroup.DisplayTextColor))
                {
                    textcolor = color;
                    black = prop.Name;
                }
            }

            this.SelectedTextColor = new KeyValuePair<string, Color>(black, textcolor);
            this.SelectedBackgroundColor = new KeyValuePair<string, Color>(white, backcolor);
        }

        private void InitColors()
        {
            // Fill colors in the dropdown boxes
            this.MyColors.Clear();
            foreach (var prop in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Color color = (Color)prop.GetValue(null, null);
                MyColors.Add(new KeyValuePair<string, Color>(prop.Name, color));
            }
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            ((HeavyweightEntity)this.LprGroup).Enabled = this.IsEnabled;
            ((HeavyweightEntity)this.LprGroup).Name = this.Name;
            this.LprGroup.XmlExportEnabled = this.XmlExportEnabled;
            this.LprGroup.DisplayTextColor = this.SelectedTextColor.Value;
            this.LprGroup.DisplayBackColor = this.SelectedBackgroundColor.Value;
        }

        public override DataValidResult DataValid()
        {
            DataValidResult res = this.NameValid(this.Name);
            if (!res.IsValid)
            {
                // If the check fails with a null or empty message, the not-unique group text is
                // used with the name filled in. Otherwise the check's own message is kept.
                string message = (res.Message == null || res.Message.Equals(string.Empty))
                    ? string.Format(Resource1.AddEntityNameNotUniqueLicensePlateGroup, this.Name)
                    : res.Message;
                return new DataValidResult(false, message);
            }

            // The base checks are reached only when the name check passes.
            return base.DataValid();
        }
    }
}
