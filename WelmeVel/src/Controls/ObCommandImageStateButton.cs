/*
 * An ImageStateButton that exposes its two press events as bindable commands. ClickStarts runs
 * TouchingCommand and Clicked runs TouchEndedCommand, each with a null parameter. OnTouchEnded
 * also switches off the swipe gesture of the application's main page once the base handling is
 * done. That step requires MainPage to be a MasterDetailPage.
 */
using MELTAZA.LANLEBEX.StandardControls;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace WelmeVel.Controls
{
    public class ObCommandImageStateButton : ImageStateButton
    {

        public ObCommandImageStateButton()
        {
            // Subscribing in the constructor ties every instance's own events to its own command
            // properties.
            Clicked += OnClicked;
            ClickStarts += OnClickStarts;
        }

        public static readonly BindableProperty TouchEndedCommandProperty = BindableProperty.Create(
            nameof(TouchEndedCommand),
            typeof(ICommand),
            typeof(ObCommandImageStateButton),
            null,
            BindingMode.TwoWay);

        public static readonly BindableProperty TouchingCommandProperty = BindableProperty.Create(
            nameof(TouchingCommand),
            typeof(ICommand),
            typeof(ObCommandImageStateButton),
            null,
            BindingMode.TwoWay);

        public ICommand TouchEndedCommand
        {
            get { return (ICommand)GetValue(TouchEndedCommandProperty); }
            set { SetValue(TouchEndedCommandProperty, value); }
        }

        public ICommand TouchingCommand
        {
            get { return (ICommand)GetValue(TouchingCommandProperty); }
            set { SetValue(TouchingCommandProperty, value); }
        }

        private void OnClicked(object sender, EventArgs e)
        {
            // A sender that is not this button type yields null from the as-cast, and the handler
            // then returns without running anything.
            var imageButton = sender as ObCommandImageStateButton;
            if (imageButton is null) { return; }
            imageButton.TouchEndedCommand?.Execute(null);
        }

        private void OnClickStarts(object sender, EventArgs e)
        {
            var imageButton = sender as ObCommandImageStateButton;
            if (imageButton is null) { return; }
            imageButton.TouchingCommand?.Execute(null);
        }

        /// <summary>
        /// The base touch-end handling runs first. The cast throws if MainPage is null or some
        /// other page type.
        /// </summary>
        public override void OnTouchEnded(int x, int y)
        {
            base.OnTouchEnded(x, y);
            ((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).IsGestureEnabled = false;
        }
    }
}
