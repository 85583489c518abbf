/*
 * An OBFloatingEntry that runs a bound Command with the entry's current Text, both when editing is
 * completed and when the entry loses focus.
 */
using MELTAZA.LANLEBEX.StandardControls;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace WelmeVel.Controls
{
    public class ObCommandFloatingEntry : OBFloatingEntry
    {
        public ObCommandFloatingEntry()
        {
            // Both events share one handler, so one edit can execute the command twice if both
            // Completed and Unfocused fire.
            Completed += this.OnCompleted;
            Unfocused += this.OnCompleted;
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command),
            typeof(ICommand),
            typeof(ObCommandFloatingEntry),
            null,
            BindingMode.TwoWay);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        private void OnCompleted(object sender, EventArgs e)
        {
            var menuTextEntry = (ObCommandFloatingEntry)sender;
            if (menuTextEntry is null) { return; }
            // The parameter is the Text at the moment the event fires. When Command is null,
            // nothing happens.
            Command?.Execute(Text);
        }
    }
}
