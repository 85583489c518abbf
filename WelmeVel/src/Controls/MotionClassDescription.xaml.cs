/*
 * Lets the user edit a motion class description in an editor and checks its length when the editor
 * loses focus. The bound Description is copied into the editor each time it changes. On unfocus,
 * an accepted edit runs CompletedCommand with MotionClassIndex. A rejected edit puts back
 * DescriptionBackup, or "???" if that is out of range too, then shows a translated info dialog and
 * gives focus back to the editor. The dialog and translation services come from the SimpleIoc
 * default container when the control is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Vienna.Core.Services;

using WelmeVel.Core.Helper;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MotionClassDescription : ContentView
    {
        /// <summary>
        /// Default for DescriptionMinLength; with 0 the lower bound never rejects a description.
        /// </summary>
        private static readonly int MIN_DESC_LENGTH = 0;

        /// <summary>
        /// OneWay: the view model's command is passed into this control. It is invoked with
        /// MotionClassIndex after a valid edit.
        /// </summary>
        public static readonly BindableProperty CompletedCommandProperty =
            BindableProperty.Create("CompletedCommand",
                                     typeof(System.Windows.Input.ICommand),
                                     typeof(MotionClassDescription),
                                     null,
                                     BindingMode.OneWay);

        /// <summary>
        /// Static initializers run in textual order, so this constant has to stay above
        /// DescriptionMaxLengthProperty, which reads it as its default; declared below it, the
        /// default would still be 0.
        /// </summary>
        private static readonly int MAX_DESC_LENGTH = 256;

        public static readonly BindableProperty DescriptionMaxLengthProperty =
            BindableProperty.Create("DescriptionMaxLength",
                                    typeof(int),
                                    typeof(MotionClassDescription),
                                    MAX_DESC_LENGTH,
                                    BindingMode.OneWay);

        public static readonly BindableProperty DescriptionMinLengthProperty =
            BindableProperty.Create("DescriptionMinLength",
                                     typeof(int),
                                     typeof(MotionClassDescription),
                                     MIN_DESC_LENGTH,
                                     BindingMode.OneWay);

        public static readonly BindableProperty DescriptionProperty =
            BindableProperty.Create("Description",
                                    typeof(string),
                                    typeof(MotionClassDescription),
                                    string.Empty,
                                    BindingMode.OneWay);

        /// <summary>
        /// Used only in the dialog shown by Entry_Unfocused when a description is rejected.
        /// </summary>
        private readonly MELTAZA.LANLEBEX.Core.Services.Dialogs.IOBDialogService dlgDialogService = null;

        private readonly ITranslationService translationService = null;

        //====constructor====
        public MotionClassDescription()
        {
            InitializeComponent();

            // Both services are fetched from the SimpleIoc default container on every
            // construction, including construction from XAML, so they must be registered before
            // any instance is created.
            this.dlgDialogService = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<MELTAZA.LANLEBEX.Core.Services.Dialogs.IOBDialogService>();
            this.translationService = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ITranslationService>();
        }

        //====properties====
        public System.Windows.Input.ICommand CompletedCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)base.GetValue(CompletedCommandProperty);
            }
            set
            {
                base.SetValue(CompletedCommandProperty, value);
            }
        }

        public string Description
        {
            get
            {
                return (string)base.GetValue(DescriptionProperty);
            }
            set
            {
                base.SetValue(DescriptionProperty, value);
            }
        }

        public int DescriptionMaxLength
        {
            get
            {
                return (int)base.GetValue(DescriptionMaxLengthProperty);
            }
            set
            {
                base.SetValue(DescriptionMaxLengthProperty, value);
            }
        }

        public int DescriptionMinLength
        {
            get
            {
                return (int)base.GetValue(DescriptionMinLengthProperty);
            }
            set
            {
                base.SetValue(DescriptionMinLengthProperty, value);
            }
        }

        public int MotionClassIndex { get; set; }

        /// <summary>
        /// Compared with Description on unfocus and reset to empty at the end of every unfocus, so
        /// in this class it is an empty string at each check.
        /// </summary>
        private string DescriptionBackup { get; set; } = string.Empty;

        //====method overloads====
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Every Description change is pushed into the editor, including the resets made in
            // Entry_Unfocused, so the restored or "???" text is what the user sees.
            if (propertyName == DescriptionProperty.PropertyName)
            {
                this.controlMotionClassDescriptionEditor.Text = this.Description;
            }
        }

        //====event handlers====
        protected void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            // Nothing runs when the text equals the backup; with an empty backup that means an
            // empty description is skipped, while any non-empty one goes on to the range check.
            if (this.DescriptionBackup != this.Description)
            {
                // An empty description is accepted whatever DescriptionMinLength is. With min 5
                // and max 256, "Grip" (4 chars) is rejected and "Pinch grip" (10) is accepted.
                if ((this.Description.Length == 0) ||
                    ((this.DescriptionMinLength <= this.Description.Length) && (this.Description.Length <= this.DescriptionMaxLength)))
                {
                    this.CompletedCommand?.Execute(this.MotionClassIndex);
                }
                else
                {
                    // The backup is restored only if it fits the range itself. With min 0 an empty
                    // backup fits (0 <= 0 <= max); with min 5 it does not, so "???" is used.
                    if ((this.DescriptionMinLength <= this.DescriptionBackup.Length) && (this.DescriptionBackup.Length <= this.DescriptionMaxLength))
                    {
                        this.Description = this.DescriptionBackup;
                    }
                    else
                    {
                        this.Description = "???";
                    }

                    // Posted to the main thread so the unfocus handler can finish first; the
                    // editor is refocused only after the dialog is closed, so the user goes
                    // straight back to fixing the text.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        string strCaption = this.translationService.Translate("invalid_description_title");
                        string strText    = this.translationService.Translate("invalid_movement_description");
                        string strButton  = this.translationService.Translate("stringOK");

                        await this.dlgDialogService.ShowInfoDialog(strCaption, strText, strButton, true, true, 0.8);

                        (sender as InputView)?.Focus();
                    });
                }
            }

            // Cleared on every path, accepted, rejected or unchanged, so each check starts from an
            // empty backup.
            this.DescriptionBackup = string.Empty;
        }
    }
}
