/*
 * Turns a string that may hold an HTML anchor into a label whose anchor text is colored and
 * tappable. The anchor tags are removed, and the text is split into before, link and after spans.
 * A tap on the label opens a mailto address built from the link span. Strings without an anchor,
 * or whose link text has nothing before or after it, become a plain label, and a failure while
 * building yields an empty Label.
 */
using MELTAZA.LANLEBEX.StandardControls;
using System;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelmeVel.Common
{
    public class FormattedLabelTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return CreateFormattedStringTemplate((string)item);
        }

        private DataTemplate CreateFormattedStringTemplate(string text)
        {
            try
            {
                Label lbl = new Label() { Style = (Style)Application.Current.Resources["PlainText"], FontSize = 16.0d };

                if (Regex.Match(text, "<a.+href", RegexOptions.IgnoreCase).Success)
                {
                    Match linkText = Regex.Match(text, "<a.+href[^>]+>(?<link>.+)<\\/a>", RegexOptions.IgnoreCase);
                    if (linkText.Success)
                    {
                        // Both tags are stripped from text here, so the plain-text fallback below
                        // shows the text without markup.
                        text = Regex.Replace(text, "<a.+href[^>]+>", "", RegexOptions.IgnoreCase);
                        text = Regex.Replace(text, "<\\/a>", "", RegexOptions.IgnoreCase);

                        // look for link in text 
                        Match m = Regex.Match(text, "(.+)(" + Regex.Escape(linkText.Groups["link"].Value) + ")(.+)");
                        // Each (.+) needs at least one character, so a link at the very start or
                        // end fails here and falls through to plain text. Example: "Mail <a
                        // href="...">support</a> today" strips to "Mail support today" and gives
                        // the spans "Mail ", "support" and " today". If the link text occurs more
                        // than once, the greedy first group matches its last occurrence.
                        if (m.Success)
                        {
                            lbl.LineBreakMode = LineBreakMode.WordWrap;

                            lbl.FormattedText = new FormattedString();
                            lbl.FormattedText.Spans.Add(new Span()
                            {
                                Text = m.Groups[1].Value
                            });

                            lbl.FormattedText.Spans.Add(new Span()
                            {
                                Text = m.Groups[2].Value,
                                TextColor = OBCorporateStandards.GetColorByObColor(OBColor.TalvoraLogoblau)
                            });

                            lbl.FormattedText.Spans.Add(new Span()
                            {
                                Text = m.Groups[3].Value
                            });
                            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                            tapGestureRecognizer.Tapped += Tap_Tapped;

                            lbl.GestureRecognizers.Add(tapGestureRecognizer);
                            return new DataTemplate(() =>
                                              {
                                                  return lbl;
                                              });
                        }
                    }
                }

                lbl.Text = text;
                return new DataTemplate(() =>
                                 {
                                     return lbl;
                                 });
            }
            catch (Exception)
            {
                return new DataTemplate(() =>
                                 {
                                     return new Label();
                                 });
            }
        }

        /// <summary>
        /// This is an async void handler, so any exception, including one from opening the address,
        /// is caught and ignored, and a failed launch does nothing.
        /// </summary>
        private async void Tap_Tapped(object sender, EventArgs e)
        {
            try
            {
                Label l = sender as Label;
                if (l != null)
                {
                    // Uses the link span of the label's FormattedText as the address; with
                    // FormattedText set, Text is not the span content.
                    string link = l.FormattedText != null && l.FormattedText.Spans.Count > 1
                        ? l.FormattedText.Spans[1].Text
                        : l.Text;
                    // The mailto scheme treats the link text as an email address, and Launcher
                    // passes it to the platform's handler.
                    await Launcher.OpenAsync(new Uri($"mailto:{link}"));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
