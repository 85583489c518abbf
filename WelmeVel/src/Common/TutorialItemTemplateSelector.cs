/*
 * Picks LinkButtonTemplate for TutorialItemModelWithLink items, including derived types, and
 * DefaultTemplate for everything else. Both templates are assigned from outside and are null if
 * not set.
 */
using WelmeVel.Core.Models;
using Xamarin.Forms;

namespace WelmeVel.Common
{
    public class TutorialItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate LinkButtonTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is TutorialItemModelWithLink)
            {
                return LinkButtonTemplate;
            }
            return DefaultTemplate;
        }
    }
}
