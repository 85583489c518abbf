using System;
using System.Collections.Generic;
using System.Linq;
using MELTAZA.LANLEBEX.StandardControls.ViewCells;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail
{
    /// <summary>
    /// The menu: for each section a StackLayout with its title label and its selection lines,
    /// all inside the menu StackLayout, the first child of Content.
    /// </summary>
    public class MasterPage : ContentPage
    {
        private readonly List<MasterPageSelectionLineView> selectionLines = new List<MasterPageSelectionLineView>();
        private readonly List<Label> sectionLabels = new List<Label>();
        private readonly Dictionary<string, IEnumerable<View>> sectionElementList = new Dictionary<string, IEnumerable<View>>();

        public MasterPage(MasterDetailNavigation navigation, Action<string> pageSelected)
        {
            Title = "Menu";
            var menuStackLayout = new StackLayout();

            foreach (var section in navigation.NavigationSections)
            {
                var sectionLabel = new Label { Text = section.Title, Margin = new Thickness(20, 10, 20, 0) };
                var sectionStackLayout = new StackLayout { Spacing = 0, Children = { sectionLabel } };

                foreach (var page in section.Pages)
                {
                    var line = new MasterPageSelectionLineView(page.Key, page.Value);
                    line.Button.Clicked += (sender, e) => pageSelected(line.PageKey);
                    sectionStackLayout.Children.Add(line);
                    selectionLines.Add(line);
                }

                menuStackLayout.Children.Add(sectionStackLayout);
                sectionLabels.Add(sectionLabel);
                sectionElementList[section.SectionIdentifier] = new View[] { sectionStackLayout };
            }

            Content = new StackLayout { Children = { menuStackLayout } };
        }

        public IEnumerable<MasterPageSelectionLineView> SelectionLines => selectionLines;

        public IEnumerable<Label> SectionLabels => sectionLabels;

        public IDictionary<string, IEnumerable<View>> SectionElementList => sectionElementList;

        public void MasterPageSectionIsVisible(string sectionIdentifier, bool isVisible)
        {
            if (sectionElementList.TryGetValue(sectionIdentifier, out var elements))
            {
                foreach (var element in elements)
                {
                    element.IsVisible = isVisible;
                }
            }
        }
    }
}
