/*
 * Backs a consent page. It holds the texts shown on the page, whether consent is accepted, whether
 * it may be changed and whether the cancel button shows. Two commands open the full content or the
 * privacy notice. Both go through one helper. That helper sends web addresses to the system
 * browser. For anything else it looks up an embedded PDF for the current UI language, falls back
 * to English, and hands the stream to the system service.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Vienna.Core;
using Vienna.Core.Services;

namespace WelmeVel.Core.ViewModels
{
    [SuppressMessage("ReSharper", "SuggestVarOrType_Elsewhere")]
    [SuppressMessage("ReSharper", "SuggestVarOrType_SimpleTypes")]
    public class ConsentLayoutViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Used only by OpenUri, either to open a browser or to show a PDF stream.
        /// </summary>
        private readonly ISystemService systemService;
        /// <summary>
        /// Starts as true, so consent can be changed until a caller sets this to false.
        /// </summary>
        private bool isConsentChangeEnabled = true;
        private string showContentText;
        private string openPrivacyNoticeText;
        private string description;
        private string title;
        private string acceptConsentText;
        private bool isConsentAccepted;
        private string pageTitle;

        /// <summary>
        /// Starts as true, so the cancel button shows until a caller hides it.
        /// </summary>
        private bool cancelButtonIsVisible = true;

        public ConsentLayoutViewModel(ISystemService systemService)
        {
            this.systemService = systemService;
            ShowContentCommand = new RelayCommand(OnShowContent, false);
            OpenPrivacyNoticeCommand = new RelayCommand(OnOpenPrivacyNotice, false);
        }

        /// <summary>
        /// Holds either an address starting with "http" or the base name of an embedded PDF (see
        /// OpenUri). Like PrivacyNoticeUri, this is a plain auto-property and raises no change
        /// notification.
        /// </summary>
        public string FullContentUri { get; set; }
        public string PrivacyNoticeUri { get; set; }

        public string Title
        {
            get => title;
            set => Set(ref title, value);
        }

        public string Description
        {
            get => description;
            set => Set(ref description, value);
        }

        public string ShowContentText
        {
            get => showContentText;
            set => Set(ref showContentText, value);
        }

        public string AcceptConsentText
        {
            get => acceptConsentText;
            set => Set(ref acceptConsentText, value);
        }

        public bool IsConsentAccepted
        {
            get => isConsentAccepted;
            set => Set(ref isConsentAccepted, value);
        }

        public string OpenPrivacyNoticeText
        {
            get => openPrivacyNoticeText;
            set => Set(ref openPrivacyNoticeText, value);
        }

        public bool IsConsentChangeEnabled
        {
            get => isConsentChangeEnabled;
            set => Set(ref isConsentChangeEnabled, value);
        }

        public bool CancelButtonIsVisible
        {
            get => cancelButtonIsVisible;
            set => Set(ref cancelButtonIsVisible, value);
        }

        public string PageTitle
        {
            get => pageTitle;
            set => Set(ref pageTitle, value);
        }

        public string DocumentId { get; set; }

        public RelayCommand ShowContentCommand { get; }
        public RelayCommand OpenPrivacyNoticeCommand { get; }

        private ICommand changeIsConsentAcceptedCommand;
        /// <summary>
        /// Created on first read and reused after that. It sets IsConsentAccepted to the opposite
        /// of its bool parameter, so a parameter of true leaves consent false. The lambda is marked
        /// async but awaits nothing, so it runs synchronously.
        /// </summary>
        public ICommand ChangeIsConsentAcceptedCommand {
            get {
                changeIsConsentAcceptedCommand ??= new RelayCommand<bool>(async accepted => {
                    IsConsentAccepted = !accepted;
                });
                return changeIsConsentAcceptedCommand;
            }
        }

        private void OnOpenPrivacyNotice()
        {
            OpenUri(PrivacyNoticeUri);
        }

        private void OnShowContent()
        {
            OpenUri(FullContentUri);
        }

        /// <summary>
        /// Both commands end up here; the value given decides between the browser path and the
        /// embedded-PDF path.
        /// </summary>
        private void OpenUri(string fileUri)
        {
            // The check is a plain prefix test, so "http" and "https" addresses both go to the
            // browser; every other value is treated as a resource base name.
            if (fileUri.StartsWith("http"))
            {
                systemService.OpenUrlWithBrowser(fileUri);
            }
            else
            {
                var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                // Takes the two-letter language of the UI culture, for example "de" for a de-CH
                // UI.
                string countryCode = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                
                // Norwegian Bokmål and Nynorsk both map to "no", so they share one PDF.
                if (countryCode == "nb" || countryCode == "nn") {
                    countryCode = "no";
                }
                
                // Example: a fileUri of "terms" with a German UI gives "terms-de-" followed by the
                // fixed date suffix and ".pdf".
                string pdfName = $"{fileUri}-{countryCode}-2023-04-03.pdf";
                // Matched with EndsWith because manifest resource names carry the assembly
                // namespace and folder as a prefix; the first match wins.
                string fullPdfName = executingAssembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(pdfName));
                // No resource exists for this language, so the lookup repeats with the English
                // name.
                if (fullPdfName == null)
                {
                    pdfName = $"{fileUri}-en-2023-04-03.pdf";
                    fullPdfName = executingAssembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(pdfName));
                }

                // OpenPdf gets the short pdfName rather than the full manifest name, together with
                // the resource stream.
                var stream = executingAssembly.GetManifestResourceStream(fullPdfName);
                systemService.OpenPdf(pdfName, stream);
            }
        }
    }
}
