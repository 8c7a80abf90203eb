using Telerik.WinControls.UI.Localization;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// Supplies the grid's own texts in the user's language, looked up through MainForm.lang by
    /// their ids; ids without a caption keep the grid's text.
    /// </summary>
    public class LanguageRadGridLocalizationProvider : RadGridLocalizationProvider
    {
        public override string GetLocalizedString(string id)
        {
            string text = MainForm.lang.GetString(id);
            return text != "" ? text : base.GetLocalizedString(id);
        }
    }
}
