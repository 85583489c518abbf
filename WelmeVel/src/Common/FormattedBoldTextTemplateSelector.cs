/*
 * Builds a label for a string item in which text between pairs of percent signs is shown bold. The
 * string is split on '%', and the pieces alternate plain and bold, starting plain. Text without
 * '%' is shown as it is. The single Label built here is what the returned template hands back.
 */
using System;
using Xamarin.Forms;

namespace WelmeVel.Common
{
    public class FormattedBoldTextTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            Label lbl = new Label() {Style = (Style)Application.Current.Resources["PlainText"], FontSize = 16.0d };

            try
            {
                if (((string)item).Contains("%"))
                {
                    string[] temp = ((string)item).Split('%');
                    lbl.LineBreakMode = LineBreakMode.WordWrap;
                    lbl.FormattedText = new FormattedString();

                    // Example: "Tap %Save% now" splits into "Tap ", "Save" and " now", so only
                    // "Save" has an odd index and is bold. An unpaired '%' makes everything after
                    // it bold.
                    for (int i = 0; i < temp.Length; i++)
                    {
                        if (i%2 == 0)
                        {
                            lbl.FormattedText.Spans.Add(new Span() {Text = temp[i]});
                        }
                        else
                        {
                            lbl.FormattedText.Spans.Add(new Span()
                            {
                                Text = temp[i],
                                FontAttributes = FontAttributes.Bold,
                                FontFamily = "worksans_semi_bold" ,
                                FontSize = 16.0,
                                TextColor = (Color)Application.Current.Resources["DarkGray"]

                            });
                        }
                    }
                }
                else
                {
                    lbl.Text = (string)item;
                }

                
                return new DataTemplate(() =>
                                     {
                                         return lbl;
                                     });
            }
            catch (Exception)
            {
                // A null item reaches here through the Contains call and leaves the label with no
                // text.
                lbl.Text = (string)item;
                return new DataTemplate(() =>
                                        {
                                            return lbl;
                                        });
            }
        }
    }
}
