using Xamarin.Forms;

// The icon font (private-use glyphs of TalvoraIcons) under the family name the views use.
[assembly: ExportFont("icons.ttf", Alias = "icons")]
