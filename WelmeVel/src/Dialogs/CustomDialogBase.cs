using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using Xamarin.Forms;
namespace WelmeVel.Dialogs
{
    /// <summary>
    /// Base class for any Custom Dialogs.
    /// </summary>
    public abstract class CustomDialogBase : ContentView, IOBDialog
    {
        /// <summary>
        /// Event indicating when a dialog result is available.
        /// </summary>
        public event DialogResultEventHandler DialogResultAvailable;

        /// <summary>
        /// Method to invoke the DialogResultAvailable event.
        /// </summary>
        /// <param name="dialogResult">The dialog result.</param>
        public void OnDialogResultAvailable(DialogResult dialogResult)
        {
            // Raised synchronously on the caller's thread; with no subscribers nothing happens.
            DialogResultAvailable?.Invoke(dialogResult);
        }

        /// <summary>
        /// Get or set the dialog result.
        /// </summary>
        public DialogResult? DialogResult
        {
            // The bindable store holds the boxed value; null stays null, so the nullable cast
            // never throws.
            get => (DialogResult?)GetValue(DialogResultProperty);
            // Goes through the bindable property so the change callback, and therefore the event,
            // fires.
            set => SetValue(DialogResultProperty, value);
        }

        /// <summary>
        /// Dialog Result Bindable property.
        /// </summary>
        public static readonly BindableProperty DialogResultProperty = BindableProperty.Create(
            "DialogResult",
            typeof(DialogResult?),
            typeof(CustomDialogBase),
            null,
            BindingMode.OneWay,
            propertyChanged: OnIsConcludedChanged);

        /// <summary>
        /// Method invoked when the dialog result is changed.
        /// </summary>
        /// <param name="bindable">The bindable object.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private static void OnIsConcludedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Xamarin.Forms calls this only when the stored value actually changes, so setting the
            // same result twice raises DialogResultAvailable once; reset to null first to report
            // the same choice again.
            if (bindable is CustomDialogBase customDialog)
            {
                // Clearing the result to null raises no event; listeners hear only of real
                // results.
                if (customDialog.DialogResult != null &&
                    customDialog.DialogResult.HasValue)
                {
                    customDialog.OnDialogResultAvailable(customDialog.DialogResult.Value);
                }
            }
        }
    }
}
