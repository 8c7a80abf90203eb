// Stand-in for DevExpress.Xpf.Editors.Settings.DateEditSettings (DevExpress.Xpf.Core): the format, a .NET date format
// string such as "G", in which a grid column (061's grouped report rows) shows its dates.
namespace DevExpress.Xpf.Editors.Settings
{
    public class DateEditSettings
    {
        public string DisplayFormat { get; set; }
    }
}
