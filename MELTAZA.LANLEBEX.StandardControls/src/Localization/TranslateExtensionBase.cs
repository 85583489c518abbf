using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls.Localization
{
    /// <summary>
    /// Base of the app's translate markup extension; the text id may be given positionally.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtensionBase
    {
        public string Text { get; set; }
    }
}
