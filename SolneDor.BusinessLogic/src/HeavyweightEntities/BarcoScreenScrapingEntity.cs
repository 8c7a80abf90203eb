using SolneDor.Base;
using System;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class BarcoScreenScrapingEntity : DeviceEntity
    {
        private const string ClassName = "BarcoScreenScrapingEntity";

        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(BarcoScreenScrapingEntity));

        /// <summary>
        /// The server ip / name
        /// </summary>
        public string Hostname = "";

        /// <summary>
        /// The server password used for authentication
        /// </summary>
        public string Password = "";

        /// <summary>
        /// The port the sever is listening at;
        /// usually for iPro port 2 and for ctp
        /// port 8
        /// 
        /// </summary>
        public long Port = 1;

        /// <summary>
        /// What type of barco screen scraping we use
        /// </summary>
        public BarcoScreenScrapingType ScrapingTyp = BarcoScreenScrapingType.PRO;

        /// <summary>
        /// Indicator, if the whole desktop is to be scraped
        /// </summary>
        public bool UseCompleteDesktop;

        /// <summary>
        /// Indicator, if a specific screen of the desktop is to be captured
        /// </summary>
        public bool UseDesktopNumber = true;

        /// <summary>
        /// The desktop number to capture
        /// </summary>
        public int DesktopNumber = 1;

        /// <summary>
        /// Indicator, if a specific area of the desktop is to be captured
        /// </summary>
        public bool UseArea;

        /// <summary>
        /// The coordinates of the area to capture, left edge
        /// </summary>
        public int Left = 0;

        /// <summary>
        /// The coordinates of the area to capture, top edge
        /// </summary>
        public int Top = 0;

        /// <summary>
        /// The width of the area to capture
        /// </summary>
        public int Width = 100;

        /// <summary>
        /// The height of the area to capture
        /// </summary>
        public int Height = 100;

        /// <summary>
        /// Indicator, if a specific window is to be captured
        /// </summary>
        public bool UseWindow;

        /// <summary>
        /// The name of the window to capture.
        /// </summary>
        public string WindowName = "";

        /// <summary>
        /// Indicator, if the window is to be realtime refreshed.
        /// </summary>
        public bool RealtimeRefresh = true;

        /// <summary>
        /// Indicator, if the screen is to be refreshed periodically
        /// </summary>
        public bool PeriodicRefresh = false;

        /// <summary>
        /// The period to refresh in milliseconds
        /// </summary>
        public int RefreshPeriod = 60000;

        /// <summary>
        /// Format "BarcoScreenScrapingEntity&lt;Name/ID&gt;".
        /// </summary>
        protected override string GetName()
        {
            return ClassName + "<" + Name + "/" + ID + ">";
        }

        public BarcoScreenScrapingEntity() : base(-1, "BarcoScreenScrapingSource", EntityType.BARCOSCREENSCRAPINGSOURCE, 54)
        {
        }

        /// <summary>
        /// ScreenName becomes the entity Name. Every value is copied as given, with no range or
        /// consistency check.
        /// </summary>
        public BarcoScreenScrapingEntity(string ScreenName, long id, string hostname, string password, long port, BarcoScreenScrapingType scrapingTyp, bool completeDesktop, bool useDesktopNumber, int desktopNumber, bool useArea, int left, int top, int width, int height, bool useWindow, string windowName, bool realtimeRefresh, bool periodicRefresh, int refreshPeriod) : base(id, ScreenName, EntityType.BARCOSCREENSCRAPINGSOURCE, 54)
        {
            this.Hostname = hostname;
            this.Password = password;
            this.Port = port;
            this.ScrapingTyp = scrapingTyp;
            this.UseCompleteDesktop = completeDesktop;
            this.UseDesktopNumber = useDesktopNumber;
            this.DesktopNumber = desktopNumber;
            this.UseArea = useArea;
            this.Left = left;
            this.Top = top;
            this.Width = width;
            this.Height = height;
            this.UseWindow = useWindow;
            this.WindowName = windowName;
            this.RealtimeRefresh = realtimeRefresh;
            this.PeriodicRefresh = periodicRefresh;
            this.RefreshPeriod = refreshPeriod;
        }
    }
}
