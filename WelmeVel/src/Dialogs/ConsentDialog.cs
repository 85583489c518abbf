/*
 * Turns two button clicks into a dialog result: accept raises DialogResultAvailable with Yes and
 * cancel with No, both through OnDialogResultAvailable, which does nothing when no handler is
 * subscribed.
 */
using System;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using Xamarin.Forms;

namespace WelmeVel.Dialogs
{
    public class ConsentDialog : ContentView, IOBDialog
    {
        #region IOBDialog Members

        public event DialogResultEventHandler DialogResultAvailable;

        public void OnDialogResultAvailable(DialogResult result)
        {
            DialogResultAvailable?.Invoke(result);
        }

        #endregion

        /// <summary>
        /// Both click handlers are virtual, so a derived class can override what either click
        /// reports.
        /// </summary>
        protected virtual void Accept_OnClicked(object sender, EventArgs e)
        {
            OnDialogResultAvailable(DialogResult.Yes);
        }

        protected virtual void Cancel_OnClicked(object sender, EventArgs e)
        {
            OnDialogResultAvailable(DialogResult.No);
        }
    }
}
