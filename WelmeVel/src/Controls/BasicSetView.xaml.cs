/*
 * A Xamarin.Forms view that shows one row: a checkbox with a title, a recording image, a
 * recorded-date label with a camera icon, and a tappable next icon. Most bindable properties pass
 * their new values to named XAML children through static property-changed callbacks, so bindings
 * on the view reach the inner controls. The checked-changed command and its parameter go to the
 * checkbox. Command and CommandParameter have no callbacks and are read only when the next icon is
 * tapped. HasRecording and RecordedDate both write the same date label, so whichever changes last
 * decides its text and color.
 */
using System;
using System.Windows.Input;
using WelmeVel.Core.Extensions;
using WelmeVel.Extensions;
using MELTAZA.LANLEBEX.StandardControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasicSetView : ContentView
    {
        /// <summary>
        /// No property-changed callback; the value is read only when the next icon is tapped.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(BasicSetView),
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(BasicSetView),
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The callback hands the command to the checkbox, so the checkbox runs it itself rather
        /// than this view.
        /// </summary>
        public static readonly BindableProperty CheckedChangedCommandProperty =
            BindableProperty.Create(nameof(CheckedChangedCommand), typeof(ICommand), typeof(BasicSetView),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: CheckedChangedCommandPropertyChanged);

        public static readonly BindableProperty CheckedChangedCommandParameterProperty =
            BindableProperty.Create(nameof(CheckedChangedCommandParameter), typeof(object), typeof(BasicSetView),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: CheckedChangedCommandParameterPropertyChanged);

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string),
            typeof(BasicSetView), string.Empty, BindingMode.TwoWay, propertyChanged: TitlePropertyChanged);

        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            nameof(IsChecked), typeof(bool),
            typeof(BasicSetView), false, BindingMode.TwoWay, propertyChanged: IsCheckedPropertyChanged);

        /// <summary>
        /// Xamarin.Forms runs propertyChanged only when a value actually changes. Setting
        /// HasRecording to false on a fresh view therefore leaves the image and checkbox as the
        /// XAML declared them.
        /// </summary>
        public static readonly BindableProperty HasRecordingProperty = BindableProperty.Create(
            nameof(HasRecording), typeof(bool),
            typeof(BasicSetView), false, BindingMode.TwoWay, propertyChanged: HasRecordingPropertyChanged,
            defaultValueCreator: DefaultValueCreator);

        /// <summary>
        /// The default is null, and assigning null to a fresh view does not change the value. The
        /// placeholder text is therefore not applied until a real change occurs.
        /// </summary>
        public static readonly BindableProperty RecordedDateProperty = BindableProperty.Create(
            nameof(RecordedDate), typeof(string),
            typeof(BasicSetView), null, BindingMode.TwoWay, propertyChanged: RecordedDatePropertyChanged);

        /// <summary>
        /// Gives each view instance a boxed false, the same value as the declared default.
        /// </summary>
        private static object DefaultValueCreator(BindableObject bindable)
        {
            return false;
        }

        public BasicSetView()
        {
            // This must run before any property callback fires, because every callback
            // dereferences child fields that this call creates.
            InitializeComponent();
        }

        public ICommand CheckedChangedCommand {
            get => (ICommand) GetValue(CheckedChangedCommandProperty);
            set => SetValue(CheckedChangedCommandProperty, value);
        }

        public object CheckedChangedCommandParameter {
            get => GetValue(CheckedChangedCommandParameterProperty);
            set => SetValue(CheckedChangedCommandParameterProperty, value);
        }

        public ICommand Command {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public bool IsChecked {
            get => (bool) GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string RecordedDate {
            get => (string) GetValue(RecordedDateProperty);
            set => SetValue(RecordedDateProperty, value);
        }

        public string Title {
            get => (string) GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool HasRecording {
            get => (bool) GetValue(HasRecordingProperty);
            set => SetValue(HasRecordingProperty, value);
        }

        private static void CheckedChangedCommandParameterPropertyChanged(BindableObject bindable, object oldValue,
            object newValue)
        {
            ((BasicSetView) bindable).controlCheckBox.CommandParameter = newValue;
        }

        private static void CheckedChangedCommandPropertyChanged(BindableObject bindable, object oldValue,
            object newValue)
        {
            ((BasicSetView) bindable).controlCheckBox.Command = (ICommand) newValue;
        }

        /// <summary>
        /// This only pushes the value into the checkbox. Nothing shown here copies the checkbox's
        /// own state back into IsChecked.
        /// </summary>
        private static void IsCheckedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((BasicSetView) bindable).controlCheckBox.IsChecked = (bool) newValue;
        }

        private static void HasRecordingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var item = (BasicSetView) bindable;
            var hasRecording = (bool) newValue;
            // With no recording, the record image is hidden and the checkbox cannot be ticked.
            // Both are restored together when the value becomes true.
            item.controlRecordImage.IsVisible = hasRecording;
            item.controlCheckBox.IsCheckboxEnabled = hasRecording;
            // When the value becomes true, the label is left alone so that a date already set by
            // RecordedDate stays in place.
            if (!hasRecording)
            {
                // This replaces any date text currently shown. A later RecordedDate change will
                // overwrite the placeholder again.
                item.controlRecordedDataLabel.Text = AppTranslate.Translate("lbl_recording_todo");
                item.controlRecordedDataLabel.TextColor = OBCorporateStandards.TalvoraGreyBrown30;
            }
        }

        private static void RecordedDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var item = (BasicSetView) bindable;
            // Null means no date, so the label shows the translated placeholder. The label and the
            // camera icon both get the grey-brown color.
            if (newValue is null)
            {
                item.controlRecordedDataLabel.Text = AppTranslate.Translate("lbl_recording_todo");
                item.controlRecordedDataLabel.TextColor = OBCorporateStandards.TalvoraGreyBrown30;
                item.controlCameraImageSource.Color = OBCorporateStandards.TalvoraGreyBrown30;
            }
            else
            {
                // The value is non-null here and typed as string, so the null-conditional never
                // short-circuits. The label shows the date after the space-to-newline replacement,
                // and both controls switch to plain grey.
                item.controlRecordedDataLabel.Text = (newValue as string)?.ReplaceFirstOccurrence(" ", "\n");
                item.controlRecordedDataLabel.TextColor = OBCorporateStandards.TalvoraGrey;
                item.controlCameraImageSource.Color = OBCorporateStandards.TalvoraGrey;
            }
        }

        /// <summary>
        /// The title is shown as the checkbox's own text, not in a separate label.
        /// </summary>
        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((BasicSetView) bindable).controlCheckBox.Text = (string) newValue;
        }

        private void NextIconTapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // With no command bound, a tap does nothing. Otherwise the command receives whatever
            // CommandParameter holds at the moment of the tap.
            Command?.Execute(CommandParameter);
        }
    }
}
