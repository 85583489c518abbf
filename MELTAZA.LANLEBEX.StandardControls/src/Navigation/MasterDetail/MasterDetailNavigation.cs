using System.Collections.Generic;

namespace MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail
{
    /// <summary>
    /// What the menu shows and which page opens first.
    /// </summary>
    public class MasterDetailNavigation
    {
        public bool HideMenuAfterItemSelection { get; set; }

        public string StartupPageKey { get; set; }

        public string HomePageKey { get; set; }

        public List<NavigationSection> NavigationSections { get; set; } = new List<NavigationSection>();
    }

    /// <summary>
    /// A titled group of menu lines; without an identifier the title identifies it.
    /// </summary>
    public class NavigationSection
    {
        public NavigationSection(string title)
            : this(title, title)
        {
        }

        public NavigationSection(string title, string sectionIdentifier)
        {
            Title = title;
            SectionIdentifier = sectionIdentifier;
        }

        public string Title { get; }

        public string SectionIdentifier { get; }

        internal List<KeyValuePair<string, string>> Pages { get; } = new List<KeyValuePair<string, string>>();

        public void AddPage(string pageKey, string title)
        {
            Pages.Add(new KeyValuePair<string, string>(pageKey, title));
        }
    }
}
