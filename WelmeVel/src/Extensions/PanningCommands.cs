/*
 * Attached properties let a PanGestureRecognizer carry up to four commands (started, running,
 * completed, canceled), each with its own parameter. Setting or clearing any command runs
 * CommandChanged, which subscribes one shared static handler to PanUpdated when the first command
 * appears and unsubscribes it when none remain. On each pan update the handler finds the first
 * PanGestureRecognizer on the sending view and reads its commands and parameters. It logs a
 * timestamp through an ITrace taken from SimpleIoc, then executes the command that matches the
 * gesture status. Because parameters are read when the event fires, changing them needs no
 * resubscription.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using MELTAZA.LANLEBEX.Core.Trace;
using GalaSoft.MvvmLight.Ioc;

namespace WelmeVel.Extensions
{
    public class PanningCommands
    {
        /// <summary>
        /// All four command properties use CommandChanged as their property-changed callback, so
        /// assigning or clearing any of them keeps the PanUpdated subscription in step; the default
        /// is null.
        /// </summary>
        public static readonly BindableProperty StartedCommandProperty =
           BindableProperty.CreateAttached(
               "StartedCommand",
               typeof(ICommand),
               typeof(PanningCommands),
               null,
               BindingMode.OneWay,
               null, CommandChanged);

        /// <summary>
        /// Parameter properties have no callback, since they are only read when a pan event fires,
        /// so they can be set before or after their command.
        /// </summary>
        public static readonly BindableProperty StartedCommandParameterProperty =
            BindableProperty.CreateAttached(
                "StartedCommandParameter",
                typeof(object),
                typeof(PanningCommands),
                null,
                BindingMode.OneWay,
                null, null);

        public static readonly BindableProperty RunningCommandProperty =
           BindableProperty.CreateAttached(
               "RunningCommand",
               typeof(ICommand),
               typeof(PanningCommands),
               null,
               BindingMode.OneWay,
               null, CommandChanged);

        public static readonly BindableProperty RunningCommandParameterProperty =
            BindableProperty.CreateAttached(
                "RunningCommandParameter",
                typeof(object),
                typeof(PanningCommands),
                null,
                BindingMode.OneWay,
                null, null);

        public static readonly BindableProperty CompletedCommandProperty =
          BindableProperty.CreateAttached(
              "CompletedCommand",
              typeof(ICommand),
              typeof(PanningCommands),
              null,
              BindingMode.OneWay,
              null, CommandChanged);

        public static readonly BindableProperty CompletedCommandParameterProperty =
            BindableProperty.CreateAttached(
                "CompletedCommandParameter",
                typeof(object),
                typeof(PanningCommands),
                null,
                BindingMode.OneWay,
                null, null);

        public static readonly BindableProperty CanceledCommandProperty =
          BindableProperty.CreateAttached(
              "CanceledCommand",
              typeof(ICommand),
              typeof(PanningCommands),
              null,
              BindingMode.OneWay,
              null, CommandChanged);

        public static readonly BindableProperty CanceledCommandParameterProperty =
           BindableProperty.CreateAttached(
               "CanceledCommandParameter",
               typeof(object),
               typeof(PanningCommands),
               null,
               BindingMode.OneWay,
               null, null);


        /// <summary>
        /// The setters go through SetValue, so a command set here reaches CommandChanged the same
        /// way as one set from XAML or a binding.
        /// </summary>
        public static void SetStartedCommand(BindableObject bindable, ICommand cmd)
        {
            bindable.SetValue(StartedCommandProperty, cmd);
        }

        /// <summary>
        /// Returns null when no command is set, because the default value is null.
        /// </summary>
        public static ICommand GetStartedCommand(BindableObject bindable)
        {
            return (ICommand)bindable.GetValue(StartedCommandProperty);
        }

        public static void SetStartedCommandParameter(BindableObject bindable, object param)
        {
            bindable.SetValue(StartedCommandParameterProperty, param);
        }

        public static object GetStartedCommandParameter(BindableObject bindable)
        {
            return bindable.GetValue(StartedCommandParameterProperty);
        }

        public static void SetRunningCommand(BindableObject bindable, ICommand cmd)
        {
            bindable.SetValue(RunningCommandProperty, cmd);
        }

        public static ICommand GetRunningCommand(BindableObject bindable)
        {
            return (ICommand)bindable.GetValue(RunningCommandProperty);
        }

        public static void SetRunningCommandParameter(BindableObject bindable, object param)
        {
            bindable.SetValue(RunningCommandParameterProperty, param);
        }

        public static object GetRunningCommandParameter(BindableObject bindable)
        {
            return bindable.GetValue(RunningCommandParameterProperty);
        }

        public static void SetCompletedCommand(BindableObject bindable, ICommand cmd)
        {
            bindable.SetValue(CompletedCommandProperty, cmd);
        }

        public static ICommand GetCompletedCommand(BindableObject bindable)
        {
            return (ICommand)bindable.GetValue(CompletedCommandProperty);
        }

        public static void SetCompletedCommandParameter(BindableObject bindable, object param)
        {
            bindable.SetValue(CompletedCommandParameterProperty, param);
        }

        public static object GetCompletedCommandParameter(BindableObject bindable)
        {
            return bindable.GetValue(CompletedCommandParameterProperty);
        }

        public static void SetCanceledCommand(BindableObject bindable, ICommand cmd)
        {
            bindable.SetValue(CanceledCommandProperty, cmd);
        }

        public static ICommand GetCanceledCommand(BindableObject bindable)
        {
            return (ICommand)bindable.GetValue(CanceledCommandProperty);
        }

        public static void SetCanceledCommandParameter(BindableObject bindable, object param)
        {
            bindable.SetValue(CanceledCommandParameterProperty, param);
        }

        public static object GetCanceledCommandParameter(BindableObject bindable)
        {
            return bindable.GetValue(CanceledCommandParameterProperty);
        }

        /// <summary>
        /// The callback runs after the new value is stored, so the counts below already include it.
        /// For example, the first command set gives a count of 1 and subscribes; setting Running
        /// while Started is set gives a count of 2, so no second subscription is added.
        /// </summary>
        private static void CommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The direct cast requires the properties to be attached to a PanGestureRecognizer;
            // any other bindable type makes it throw.
            var recognizer = (PanGestureRecognizer)bindable;
            if (recognizer == null)
                return;

            // A null old value means a command was added rather than replaced; swapping one
            // non-null command for another leaves the subscription as it is.
            if (oldValue == null)
            {
                var count = (recognizer.GetValue(StartedCommandProperty) != null ? 1 : 0) +
                    (recognizer.GetValue(RunningCommandProperty) != null ? 1 : 0) +
                    (recognizer.GetValue(CompletedCommandProperty) != null ? 1 : 0) +
                    (recognizer.GetValue(CanceledCommandProperty) != null ? 1 : 0);

                // A count of 1 means the added command is the only one, so the handler is attached
                // now; higher counts already have it attached.
                if (count == 1)
                {
                    recognizer.PanUpdated += Recognizer_PanUpdated;
                }
            }

            // A null new value means a command was removed. Unsubscribing only at a count of 0
            // keeps the handler while others remain; for example, clearing Completed while Started
            // is set gives a count of 1, so the handler stays.
            if (newValue == null)
            {
                var count = (recognizer.GetValue(StartedCommandProperty) != null ? 1 : 0) +
                    (recognizer.GetValue(RunningCommandProperty) != null ? 1 : 0) +
                    (recognizer.GetValue(CompletedCommandProperty) != null ? 1 : 0) +
                    (recognizer.GetValue(CanceledCommandProperty) != null ? 1 : 0);

                if (count == 0)
                {
                    recognizer.PanUpdated -= Recognizer_PanUpdated;
                }
            }
        }

        /// <summary>
        /// This single static handler is shared by every recognizer and holds no instance state, so
        /// it locates the recognizer again from the sending view.
        /// </summary>
        private static void Recognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // With an "as" cast, a sender that is not a View gives null and the next line
            // throws.
            var frame = (sender as View);
            // Matches the exact type only, so subclasses are skipped. With several pan recognizers
            // on one view, only the first one's commands and parameters are used.
            var recognizer = (PanGestureRecognizer)frame.GestureRecognizers.FirstOrDefault(p => p.GetType() == typeof(PanGestureRecognizer));
            if (recognizer == null)
                return;

            // Commands and parameters are read on every update, so changes made to them take
            // effect at the next pan event.
            var StartedCmd = (ICommand)recognizer.GetValue(StartedCommandProperty);
            var RunningCmd = (ICommand)recognizer.GetValue(RunningCommandProperty);
            var CompletedCmd = (ICommand)recognizer.GetValue(CompletedCommandProperty);
            var CanceledCmd = (ICommand)recognizer.GetValue(CanceledCommandProperty);

            var SartedCmdParam = recognizer.GetValue(StartedCommandParameterProperty);
            var RunningCmdParam = recognizer.GetValue(RunningCommandParameterProperty);
            var CompletedCmdParam = recognizer.GetValue(CompletedCommandParameterProperty);
            var CanceledCmdParam = recognizer.GetValue(CanceledCommandParameterProperty);

            // The trace service is resolved from the default container on every update; the ?.
            // calls below skip logging if the result is null.
            var _trace = SimpleIoc.Default.GetInstance<ITrace>();

            // Each status logs a timestamp with milliseconds, such as "RunningCommand:
            // 03:04:05.123", then executes the matching command with its parameter if one is set.
            // CanExecute is not checked. The hh format is a 12-hour clock with no AM/PM marker, so
            // morning and afternoon times look alike.
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    _trace?.LogLine("StartedCommand: " + DateTime.Now.ToString("hh:mm:ss.fff"), null);
                    if (StartedCmd != null)
                        StartedCmd.Execute(SartedCmdParam);
                    break;
                // Running arrives repeatedly during a drag, so its command runs once per update
                // rather than once per gesture.
                case GestureStatus.Running:
                    _trace?.LogLine("RunningCommand: " + DateTime.Now.ToString("hh:mm:ss.fff"), null);
                    if (RunningCmd != null)
                        RunningCmd.Execute(RunningCmdParam);
                    break;
                case GestureStatus.Completed:
                    _trace?.LogLine("CompletedCommand - Completed: " + DateTime.Now.ToString("hh:mm:ss.fff"), null);
                    if (CompletedCmd != null)
                        CompletedCmd.Execute(CompletedCmdParam);
                    break;
                // Canceled has its own command, separate from Completed, so a command bound only
                // to Completed is not run for canceled pans.
                case GestureStatus.Canceled:
                    _trace?.LogLine("CanceledCommand - Canceled: " + DateTime.Now.ToString("hh:mm:ss.fff"), null);
                    if (CanceledCmd != null)
                        CanceledCmd.Execute(CanceledCmdParam);
                    break;
            }
        }
    }
}
