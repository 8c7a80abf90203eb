/*
 * A WPF user control that marks minutes on a timeline by making named rectangles from its markup
 * visible. The caller supplies the Minutes dependency property as a comma-separated list such as
 * "0,15,30", or the word "all". The constructor subscribes to Loaded, and the handler parses that
 * string and shows one rectangle per recognised token. Minutes must therefore be set before the
 * control loads: the property has no change callback, so a later change is not applied until
 * Loaded fires again. The handler only ever sets rectangles to Visible and never hides one, so
 * repeated runs can add marks but never clear them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace SolneDor.Controls
{
    public partial class TimeLine : UserControl
    {
        /// <summary>
        /// Registered with no metadata, so its default is null and nothing reacts when it changes.
        /// The value is read only when Loaded fires.
        /// </summary>
        public static DependencyProperty MinutesProperty =
            DependencyProperty.Register("Minutes", typeof (string), typeof (TimeLine));

        /// <summary>
        /// WPF bindings and XAML set the value through SetValue on MinutesProperty rather than
        /// through this wrapper, so logic added to the getter or setter would not run in those
        /// cases.
        /// </summary>
        public string Minutes
        {
            get { return (string) GetValue(MinutesProperty); }
            set { SetValue(MinutesProperty, value); }
        }

        public TimeLine()
        {
            // Required to initialize variables
            InitializeComponent();

            // Loaded can fire again if the control is removed from and re-added to a visual tree.
            // Each firing reruns the parse, which only shows the same rectangles again.
            Loaded += TimelineControl_Loaded;
        }


        private void TimelineControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The dependency property is read once into a local, so the whole parse works on a
            // single snapshot of the string.
            string _minutes = Minutes;

            // A null or empty string leaves every rectangle with whatever visibility the markup
            // gave it.
            if (!string.IsNullOrEmpty(_minutes))
            {
                // Splitting "0, 15,,30" gives "0", " 15", "" and "30". The empty token matches no
                // case below and is ignored.
                string[] minutesArray = _minutes.Split(',');

                foreach (string minute in minutesArray)
                {
                    // Trimming lets " 15" match "15". Matching stays exact and case-sensitive, so
                    // "05" does not match "5", and "All" does not match "all".
                    string _minute = minute.Trim();

                    switch (_minute)
                    {
                        case "0":
                            // Each numeric case maps its token to exactly one rectangle, Minute00
                            // to Minute59. A number outside 0 to 59, such as "60", falls through
                            // the switch because there is no default case, and it is silently
                            // ignored.
                            Minute00.Visibility = Visibility.Visible;
                            break;
                        case "1":
                            Minute01.Visibility = Visibility.Visible;
                            break;
                        case "2":
                            Minute02.Visibility = Visibility.Visible;
                            break;
                        case "3":
                            Minute03.Visibility = Visibility.Visible;
                            break;
                        case "4":
                            Minute04.Visibility = Visibility.Visible;
                            break;
                        case "5":
                            Minute05.Visibility = Visibility.Visible;
                            break;
                        case "6":
                            Minute06.Visibility = Visibility.Visible;
                            break;
                        case "7":
                            Minute07.Visibility = Visibility.Visible;
                            break;
                        case "8":
                            Minute08.Visibility = Visibility.Visible;
                            break;
                        case "9":
                            Minute09.Visibility = Visibility.Visible;
                            break;
                        case "10":
                            Minute10.Visibility = Visibility.Visible;
                            break;
                        case "11":
                            Minute11.Visibility = Visibility.Visible;
                            break;
                        case "12":
                            Minute12.Visibility = Visibility.Visible;
                            break;
                        case "13":
                            Minute13.Visibility = Visibility.Visible;
                            break;
                        case "14":
                            Minute14.Visibility = Visibility.Visible;
                            break;
                        case "15":
                            Minute15.Visibility = Visibility.Visible;
                            break;
                        case "16":
                            Minute16.Visibility = Visibility.Visible;
                            break;
                        case "17":
                            Minute17.Visibility = Visibility.Visible;
                            break;
                        case "18":
                            Minute18.Visibility = Visibility.Visible;
                            break;
                        case "19":
                            Minute19.Visibility = Visibility.Visible;
                            break;
                        case "20":
                            Minute20.Visibility = Visibility.Visible;
                            break;
                        case "21":
                            Minute21.Visibility = Visibility.Visible;
                            break;
                        case "22":
                            Minute22.Visibility = Visibility.Visible;
                            break;
                        case "23":
                            Minute23.Visibility = Visibility.Visible;
                            break;
                        case "24":
                            Minute24.Visibility = Visibility.Visible;
                            break;
                        case "25":
                            Minute25.Visibility = Visibility.Visible;
                            break;
                        case "26":
                            Minute26.Visibility = Visibility.Visible;
                            break;
                        case "27":
                            Minute27.Visibility = Visibility.Visible;
                            break;
                        case "28":
                            Minute28.Visibility = Visibility.Visible;
                            break;
                        case "29":
                            Minute29.Visibility = Visibility.Visible;
                            break;
                        case "30":
                            Minute30.Visibility = Visibility.Visible;
                            break;
                        case "31":
                            Minute31.Visibility = Visibility.Visible;
                            break;
                        case "32":
                            Minute32.Visibility = Visibility.Visible;
                            break;
                        case "33":
                            Minute33.Visibility = Visibility.Visible;
                            break;
                        case "34":
                            Minute34.Visibility = Visibility.Visible;
                            break;
                        case "35":
                            Minute35.Visibility = Visibility.Visible;
                            break;
                        case "36":
                            Minute36.Visibility = Visibility.Visible;
                            break;
                        case "37":
                            Minute37.Visibility = Visibility.Visible;
                            break;
                        case "38":
                            Minute38.Visibility = Visibility.Visible;
                            break;
                        case "39":
                            Minute39.Visibility = Visibility.Visible;
                            break;
                        case "40":
                            Minute40.Visibility = Visibility.Visible;
                            break;
                        case "41":
                            Minute41.Visibility = Visibility.Visible;
                            break;
                        case "42":
                            Minute42.Visibility = Visibility.Visible;
                            break;
                        case "43":
                            Minute43.Visibility = Visibility.Visible;
                            break;
                        case "44":
                            Minute44.Visibility = Visibility.Visible;
                            break;
                        case "45":
                            Minute45.Visibility = Visibility.Visible;
                            break;
                        case "46":
                            Minute46.Visibility = Visibility.Visible;
                            break;
                        case "47":
                            Minute47.Visibility = Visibility.Visible;
                            break;
                        case "48":
                            Minute48.Visibility = Visibility.Visible;
                            break;
                        case "49":
                            Minute49.Visibility = Visibility.Visible;
                            break;
                        case "50":
                            Minute50.Visibility = Visibility.Visible;
                            break;
                        case "51":
                            Minute51.Visibility = Visibility.Visible;
                            break;
                        case "52":
                            Minute52.Visibility = Visibility.Visible;
                            break;
                        case "53":
                            Minute53.Visibility = Visibility.Visible;
                            break;
                        case "54":
                            Minute54.Visibility = Visibility.Visible;
                            break;
                        case "55":
                            Minute55.Visibility = Visibility.Visible;
                            break;
                        case "56":
                            Minute56.Visibility = Visibility.Visible;
                            break;
                        case "57":
                            Minute57.Visibility = Visibility.Visible;
                            break;
                        case "58":
                            Minute58.Visibility = Visibility.Visible;
                            break;
                        case "59":
                            Minute59.Visibility = Visibility.Visible;
                            break;

                        // "all" may be combined with other tokens, as in "all,5". It shows every
                        // child of ContentPanel, so any listed minutes in the same string add
                        // nothing further.
                        case "all":
                            foreach (var item in ContentPanel.Children)
                            {
                                // The direct cast assumes every child of ContentPanel is a
                                // Rectangle. If any other element type were placed in that panel,
                                // this line would throw InvalidCastException on "all".
                                Rectangle rect = (Rectangle) item;

                                rect.Visibility = Visibility.Visible;
                            }
                            break;
                    }
                }
            }
        }
    }
}
