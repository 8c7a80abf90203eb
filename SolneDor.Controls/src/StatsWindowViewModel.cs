/*
 * Turns people records into display-ready text and a chart for a statistics window. A parser reads
 * the data set, a PeopleStatsDataAnalyzer holds the derived counts, ages and age groups, and
 * UpdateViewModel copies those figures into string dependency properties and rebuilds the series
 * on one reused Chart according to CurrentMode. The three commands feed two entry points: loading
 * data, which always ends in age mode, and switching mode. Each path sets CurrentMode before
 * calling UpdateViewModel, and nothing is refreshed until the analyzer reports InitDone.
 */
namespace SolneDor.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.DataVisualization.Charting;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using SolneDor.Base;

    public class StatsWindowViewModel : DependencyObject
    {
        /// <summary>
        /// Every statistic is exposed as preformatted text, defaulting to an empty string, so
        /// counts and ages reach the view as strings built with ToString or a one-decimal format.
        /// </summary>
        public static readonly DependencyProperty AllCountProperty = DependencyProperty.Register("AllCount", typeof(string), typeof(StatsWindowViewModel), new UIPropertyMetadata(""));
        public static readonly DependencyProperty MinAgeProperty = DependencyProperty.Register("MinAge", typeof(string), typeof(StatsWindowViewModel), new UIPropertyMetadata(""));
        public static readonly DependencyProperty MaxAgeProperty = DependencyProperty.Register("MaxAge", typeof(string), typeof(StatsWindowViewModel), new UIPropertyMetadata(""));
        public static readonly DependencyProperty AverageAgeProperty = DependencyProperty.Register("AverageAge", typeof(string), typeof(StatsWindowViewModel), new UIPropertyMetadata(""));
        public static readonly DependencyProperty MaleCountProperty = DependencyProperty.Register("MaleCount", typeof(string), typeof(StatsWindowViewModel), new UIPropertyMetadata(""));
        public static readonly DependencyProperty FemaleCountProperty = DependencyProperty.Register("FemaleCount", typeof(string), typeof(StatsWindowViewModel), new UIPropertyMetadata(""));
        public static readonly DependencyProperty MinAgeMaleProperty = DependencyProperty.Register("MinAgeMale", typeof(string), typeof(StatsWindowViewModel), new UIPropertyMetadata(""));
        public static readonly DependencyProperty MaxAgeMaleProperty = DependencyProperty.Register("MaxAgeMale", typeof(string), typeof(StatsWindowViewModel), new UIPropertyMetadata(""));
        public static readonly DependencyProperty AverageAgeMaleProperty = DependencyProperty.Register("AverageAgeMale", typeof(string), typeof(StatsWindowViewModel), new UIPropertyMetadata(""));
        public static readonly DependencyProperty MinAgeFemaleProperty = DependencyProperty.Register("MinAgeFemale", typeof(string), typeof(StatsWindowViewModel), new UIPropertyMetadata(""));
        public static readonly DependencyProperty MaxAgeFemaleProperty = DependencyProperty.Register("MaxAgeFemale", typeof(string), typeof(StatsWindowViewModel), new UIPropertyMetadata(""));
        public static readonly DependencyProperty AverageAgeFemaleProperty = DependencyProperty.Register("AverageAgeFemale", typeof(string), typeof(StatsWindowViewModel), new UIPropertyMetadata(""));
        /// <summary>
        /// CurrentMode has no change callback, so assigning it alone redraws nothing; callers
        /// follow it with UpdateViewModel.
        /// </summary>
        public static readonly DependencyProperty CurrentModeProperty = DependencyProperty.Register("CurrentMode", typeof(PeopleStatsMode), typeof(StatsWindowViewModel), new UIPropertyMetadata(PeopleStatsMode.NONE));
        /// <summary>
        /// Holds the element to show: null in NONE mode, otherwise the shared CurrentChart; it is
        /// registered without metadata, so it starts null.
        /// </summary>
        public static readonly DependencyProperty ContentBindingProperty = DependencyProperty.Register("ContentBinding", typeof(FrameworkElement), typeof(StatsWindowViewModel));
        /// <summary>
        /// Set through SetParser; only a PeopleStatsCsvParser is actually read by
        /// LoadDataSetCommandHandler, and any other type leaves the analyzer untouched.
        /// </summary>
        private IPeopleStatsParser DataParser;
        /// <summary>
        /// One analyzer lives for the whole view model and is re-initialised with each loaded data
        /// set, so its last state survives a load that yields no data.
        /// </summary>
        private PeopleStatsDataAnalyzer DataAnalyzer = new PeopleStatsDataAnalyzer();

        // Current Data Plot.
        private Chart CurrentChart = new Chart();

        // Color style for pies
        private Collection<Style> PieStyles = new Collection<Style>();

        /// <summary>
        /// Builds the view model in a fixed order: text from the analyzer's state before any Init
        /// call, mode NONE, then parser, commands and pie palette, and finally the first load. The
        /// parser must be set before that load, since a null parser skips parsing entirely.
        /// </summary>
        public StatsWindowViewModel()
        {
            // Init Display.
            this.AverageAge = string.Format("{0:F1}", this.DataAnalyzer.AverageAge);
            this.MinAge = string.Format("{0:F1}", this.DataAnalyzer.MinAge);
            this.MaxAge = string.Format("{0:F1}", this.DataAnalyzer.MaxAge);
            this.AverageAgeFemale = string.Format("{0:F1}", this.DataAnalyzer.AverageAgeFemale);
            this.MinAgeFemale = string.Format("{0:F1}", this.DataAnalyzer.MinAgeFemale);
            this.MaxAgeFemale = string.Format("{0:F1}", this.DataAnalyzer.MaxAgeFemale);
            this.MaleCount = this.DataAnalyzer.MaleCount.ToString();
            this.FemaleCount = this.DataAnalyzer.FemaleCount.ToString();
            this.AllCount = this.DataAnalyzer.AllCount.ToString();

            // Init Mode.
            this.ChangeModeCommandHandler(PeopleStatsMode.NONE);

            // Init Default Chart settings
            this.CurrentChart.BorderBrush = null;

            // Set Parser.
            this.SetParser(new PeopleStatsCsvParser());

            // Init Commands.
            this.InitCommands();

            // Init Pie Color Palette.
            this.InitPieStylesPalette();

            // First data load ...
            this.LoadDataSetCommandHandler();
        }

        // (Dependency) Properties
        #region Properties
        public string AllCount
        {
            get
            {
                return (string)GetValue(AllCountProperty);
            }

            set
            {
                this.SetValue(AllCountProperty, value);
            }
        }

        public string MinAge
        {
            get
            {
                return (string)GetValue(MinAgeProperty);
            }

            set
            {
                this.SetValue(MinAgeProperty, value);
            }
        }

        public string MaxAge
        {
            get
            {
                return (string)GetValue(MaxAgeProperty);
            }

            set
            {
                this.SetValue(MaxAgeProperty, value);
            }
        }

        public string AverageAge
        {
            get
            {
                return (string)GetValue(AverageAgeProperty);
            }

            set
            {
                this.SetValue(AverageAgeProperty, value);
            }
        }

        public string MaleCount
        {
            get
            {
                return (string)GetValue(MaleCountProperty);
            }

            set
            {
                this.SetValue(MaleCountProperty, value);
            }
        }

        public string FemaleCount
        {
            get
            {
                return (string)GetValue(FemaleCountProperty);
            }

            set
            {
                this.SetValue(FemaleCountProperty, value);
            }
        }

        public string MinAgeMale
        {
            get
            {
                return (string)GetValue(MinAgeMaleProperty);
            }

            set
            {
                this.SetValue(MinAgeMaleProperty, value);
            }
        }

        public string MaxAgeMale
        {
            get
            {
                return (string)GetValue(MaxAgeMaleProperty);
            }

            set
            {
                this.SetValue(MaxAgeMaleProperty, value);
            }
        }

        public string AverageAgeMale
        {
            get
            {
                return (string)GetValue(AverageAgeMaleProperty);
            }

            set
            {
                this.SetValue(AverageAgeMaleProperty, value);
            }
        }

        public string MinAgeFemale
        {
            get
            {
                return (string)GetValue(MinAgeFemaleProperty);
            }

            set
            {
                this.SetValue(MinAgeFemaleProperty, value);
            }
        }

        public string MaxAgeFemale
        {
            get
            {
                return (string)GetValue(MaxAgeFemaleProperty);
            }

            set
            {
                this.SetValue(MaxAgeFemaleProperty, value);
            }
        }

        public string AverageAgeFemale
        {
            get
            {
                return (string)GetValue(AverageAgeFemaleProperty);
            }

            set
            {
                this.SetValue(AverageAgeFemaleProperty, value);
            }
        }

        public PeopleStatsMode CurrentMode
        {
            get
            {
                return (PeopleStatsMode)GetValue(CurrentModeProperty);
            }

            set
            {
                this.SetValue(CurrentModeProperty, value);
            }
        }

        public ICommand LoadDataSetCommand
        {
            get;
            protected set;
        }

        public ICommand AgeCommand
        {
            get;
            protected set;
        }

        public ICommand GenderCommand
        {
            get;
            protected set;
        }

        public FrameworkElement ContentBinding
        {
            get
            {
                return (FrameworkElement)this.GetValue(ContentBindingProperty);
            }

            set
            {
                this.SetValue(ContentBindingProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Each command ignores its parameter; Age and Gender differ only in the mode they pass to
        /// ChangeModeCommandHandler.
        /// </summary>
        private void InitCommands()
        {
            this.LoadDataSetCommand = new RelayCommand(
                (param) =>
                {
                    this.LoadDataSetCommandHandler();
                });

            this.AgeCommand = new RelayCommand(
                (param) =>
                {
                    this.ChangeModeCommandHandler(PeopleStatsMode.AGE);
                });

            this.GenderCommand = new RelayCommand(
               (param) =>
               {
                   this.ChangeModeCommandHandler(PeopleStatsMode.GENDER);
               });
        }

        /// <summary>
        /// Replaces the parser for later loads only; it does not reload, so LoadDataSetCommand has
        /// to run afterwards to apply it.
        /// </summary>
        public void SetParser(IPeopleStatsParser parser)
        {
            this.DataParser = parser;
        }

        private void LoadDataSetCommandHandler()
        {
            if (this.DataParser != null)
            {
                List<PeopleStatsDataSet> dataSets = null;
                if (this.DataParser is PeopleStatsCsvParser)
                {
                    PeopleStatsCsvParser parser = this.DataParser as PeopleStatsCsvParser;
                    // The path is rebuilt on each load: a PeopleStats folder on the current user's
                    // desktop holding peoplestats.txt.
                    string file = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "PeopleStats"), "peoplestats.txt");
                    parser.Init(file);
                    // The result is cast straight to a List of PeopleStatsDataSet, so GetData has
                    // to hand back that collection type; a null result skips analysis below.
                    dataSets = (List<PeopleStatsDataSet>)parser.GetData();
                }

                // if data exists, analyze
                if (dataSets != null)
                {
                    // Init runs only with non-null data, so a null result keeps the previous
                    // analysis.
                    this.DataAnalyzer.Init(dataSets);
                }
            }

            // Every load ends in age mode whatever mode was active, and UpdateViewModel is called
            // explicitly because setting CurrentMode triggers nothing.
            this.CurrentMode = PeopleStatsMode.AGE;
            this.UpdateViewModel();
        }

        /// <summary>
        /// Copies analyzer results into the properties and swaps the chart series for the current
        /// mode; each branch returns, and an uninitialised analyzer leaves every property and the
        /// chart as they were.
        /// </summary>
        private void UpdateViewModel()
        {
            // Only update if properly initialized
            if (this.DataAnalyzer.InitDone == true)
            {
                // Counts are refreshed in every mode, including NONE, before the mode branches.
                this.MaleCount = this.DataAnalyzer.MaleCount.ToString();
                this.FemaleCount = this.DataAnalyzer.FemaleCount.ToString();
                this.AllCount = this.DataAnalyzer.AllCount.ToString();

                // null mode
                if (this.CurrentMode == PeopleStatsMode.NONE)
                {
                    // NONE hides the chart by clearing ContentBinding but keeps its old series and
                    // age text.
                    this.ContentBinding = null;
                    return;
                }

                // age mode
                if (this.CurrentMode == PeopleStatsMode.AGE)
                {
                    Collection<Tuple<string, int>> PlotData = new Collection<Tuple<string, int>>();

                    // Each age group tuple is read as lower bound, upper bound and count: (20, 29,
                    // 5) becomes the slice label "20-29" with value 5.
                    foreach (Tuple<int, int, int> items in this.DataAnalyzer.AgeGroups)
                    {
                        Tuple<string, int> data = new Tuple<string, int>(string.Format("{0}-{1}", items.Item1, items.Item2), items.Item3);
                        PlotData.Add(data);
                    }

                    // Set Content
                    this.CurrentChart.Series.Clear();

                    // Series
                    PieSeries serie = new PieSeries();
                    // Empty title; the bindings name the Tuple properties, so Item2 (the count)
                    // sizes each slice and Item1 (the range text) labels it.
                    serie.Title = "";
                    serie.ItemsSource = PlotData;
                    serie.DependentValueBinding = new Binding("Item2");
                    serie.IndependentValueBinding = new Binding("Item1");
                    // Slice colours come from the styles InitPieStylesPalette built from
                    // SolneDorColors.
                    serie.StylePalette = this.PieStyles;

                    this.CurrentChart.Series.Add(serie);

                    // In age mode the general age fields show whole-population figures with one
                    // decimal, e.g. 34.27 becomes "34.3", using the current culture's decimal
                    // separator.
                    this.AverageAge = string.Format("{0:F1}", this.DataAnalyzer.AverageAge);
                    this.MinAge = string.Format("{0:F1}", this.DataAnalyzer.MinAge);
                    this.MaxAge = string.Format("{0:F1}", this.DataAnalyzer.MaxAge);

                    // binding
                    this.ContentBinding = this.CurrentChart;
                    return;
                }

                // gender mode
                if (this.CurrentMode == PeopleStatsMode.GENDER)
                {
                    // Male
                    Collection<Tuple<string, int>> PlotDataMale = new Collection<Tuple<string, int>>();
                    // Each gender gets its own series with a single point, so the two columns can
                    // carry separate colours and titles.
                    PlotDataMale.Add(new Tuple<string, int>("Male", this.DataAnalyzer.MaleCount));
                    ColumnSeries serieMale = new ColumnSeries();
                    serieMale.Title = "Male";
                    serieMale.ItemsSource = PlotDataMale;
                    serieMale.DependentValueBinding = new Binding("Item2");
                    serieMale.IndependentValueBinding = new Binding("Item1");

                    // The point style sets a fixed RGB fill and replaces the column template; the
                    // template's Rectangle picks that fill up through TemplateBinding Background.
                    serieMale.DataPointStyle = new Style();
                    serieMale.DataPointStyle.Setters.Add(new Setter() { Property = ColumnDataPoint.BackgroundProperty, Value = new SolidColorBrush(Color.FromRgb(23, 84, 164)) });
                    // XamlReader.Parse has no surrounding XAML context, so the string declares the
                    // presentation and charting namespaces itself, letting TargetType
                    // chart:ColumnDataPoint resolve.
                    string template = "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:chart ='clr-namespace:System.Windows.Controls.DataVisualization.Charting;assembly=System.Windows.Controls.DataVisualization.Toolkit' TargetType=\"chart:ColumnDataPoint\">";
                    template += "<Grid>";
                    template += "<Rectangle Fill=\"{TemplateBinding Background}\" Stroke=\"Black\"/>";
                    // The negative top margin lifts the label box above the bar, where it shows
                    // FormattedDependentValue, which is the count.
                    template += "<Grid Background=\"#aaffffff\" Margin=\"0 -30 0 0\" HorizontalAlignment=\"Center\" VerticalAlignment=\"Top\">";
                    template += "<TextBlock Text=\"{TemplateBinding FormattedDependentValue}\" Foreground=\"Black\" FontSize=\"16\" FontWeight=\"Bold\" Margin=\"2\"/>";
                    template += "</Grid>";
                    template += "</Grid>";
                    template += "</ControlTemplate>";
                    // The template string is parsed again for the female series below, so each
                    // series gets its own ControlTemplate instance.
                    serieMale.DataPointStyle.Setters.Add(new Setter() { Property = ColumnDataPoint.TemplateProperty, Value = (ControlTemplate)XamlReader.Parse(template) });

                    // Female
                    Collection<Tuple<string, int>> PlotDataFemale = new Collection<Tuple<string, int>>();
                    PlotDataFemale.Add(new Tuple<string, int>("Female", this.DataAnalyzer.FemaleCount));
                    ColumnSeries serieFemale = new ColumnSeries();
                    serieFemale.Title = "Female";
                    serieFemale.ItemsSource = PlotDataFemale;
                    serieFemale.DependentValueBinding = new Binding("Item2");
                    serieFemale.IndependentValueBinding = new Binding("Item1");

                    serieFemale.DataPointStyle = new Style();
                    serieFemale.DataPointStyle.Setters.Add(new Setter() { Property = ColumnDataPoint.BackgroundProperty, Value = new SolidColorBrush(Color.FromRgb(215, 0, 132)) });
                    // Same template as the male series, with a different fixed fill colour.
                    serieFemale.DataPointStyle.Setters.Add(new Setter() { Property = ColumnDataPoint.TemplateProperty, Value = (ControlTemplate)XamlReader.Parse(template) });

                    // AxisLabel template
                    string axisLabelControlTemplate = "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:chart ='clr-namespace:System.Windows.Controls.DataVisualization.Charting;assembly=System.Windows.Controls.DataVisualization.Toolkit' TargetType=\"chart:AxisLabel\"><TextBlock Text=\"{TemplateBinding FormattedContent}\" FontSize=\"18\" Foreground=\"Black\"></TextBlock></ControlTemplate>";

                    // Axis-Setting
                    CategoryAxis axis = new CategoryAxis();
                    // This category axis enlarges the Male and Female labels through the parsed
                    // AxisLabel template and hides grid lines; it is attached to the female series
                    // only.
                    axis.Orientation = AxisOrientation.X;
                    axis.ShowGridLines = false;
                    axis.AxisLabelStyle = new Style();
                    axis.AxisLabelStyle.Setters.Add(new Setter { Property = Control.TemplateProperty, Value = (ControlTemplate)XamlReader.Parse(axisLabelControlTemplate) });

                    serieFemale.IndependentAxis = axis;

                    // Set Content.
                    this.CurrentChart.Series.Clear();
                    // Series are cleared first so switching modes does not leave the pie series
                    // alongside the columns; male is added before female.
                    this.CurrentChart.Series.Add(serieMale);
                    this.CurrentChart.Series.Add(serieFemale);

                    // In gender mode the general AverageAge, MinAge and MaxAge fields are
                    // overwritten with the male figures and keep them until the next age-mode
                    // update.
                    this.AverageAge = string.Format("{0:F1}", this.DataAnalyzer.AverageAgeMale);
                    this.MinAge = string.Format("{0:F1}", this.DataAnalyzer.MinAgeMale);
                    this.MaxAge = string.Format("{0:F1}", this.DataAnalyzer.MaxAgeMale);

                    this.AverageAgeFemale = string.Format("{0:F1}", this.DataAnalyzer.AverageAgeFemale);
                    this.MinAgeFemale = string.Format("{0:F1}", this.DataAnalyzer.MinAgeFemale);
                    this.MaxAgeFemale = string.Format("{0:F1}", this.DataAnalyzer.MaxAgeFemale);

                    // binding
                    this.ContentBinding = this.CurrentChart;
                    return;
                }
            }
        }

        /// <summary>
        /// Stores the mode and redraws at once; with an uninitialised analyzer the mode is still
        /// stored and takes effect on the next update after data loads.
        /// </summary>
        private void ChangeModeCommandHandler(PeopleStatsMode mode)
        {
            this.CurrentMode = mode;
            this.UpdateViewModel();
        }

        // Initialize Colors for Pie Plot.
        private void InitPieStylesPalette()
        {
            // Clearing first lets the palette be rebuilt without duplicate styles.
            this.PieStyles.Clear();
            // One style per public static property of SolneDorColors; each property must return a
            // Color, because the unboxing cast below throws otherwise. Reflection does not promise
            // property order, so slice colour order follows whatever GetProperties returns.
            foreach (PropertyInfo item in typeof(SolneDorColors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Style style = new Style(typeof(PieDataPoint));
                Setter backgroundSetter = new Setter();
                backgroundSetter.Property = ColumnDataPoint.BackgroundProperty;
                backgroundSetter.Value = new SolidColorBrush((Color)item.GetValue(null, null));
                style.Setters.Add(backgroundSetter);
                this.PieStyles.Add(style);
            }
        }
    }
}
