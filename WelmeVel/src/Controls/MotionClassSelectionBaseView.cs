/*
 * Defines a compiled-XAML view that extends the details view with a nullable selection state and
 * two command slots. A lazily built SwitchStateCommand forwards the inherited MotionClassIndex to
 * whatever ICommand is in Command.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MotionClassSelectionBaseView : MotionClassDetailsBaseView
    {
        /// <summary>
        /// Null is the default, giving a third value besides true and false.
        /// </summary>
        public static readonly BindableProperty StateProperty = BindableProperty.Create("State", typeof(bool?), typeof(MotionClassSelectionBaseView), null, defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// OneWayToSource sends a value set on this view out to the bound source property, rather
        /// than reading it in from the source.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(MotionClassSelectionBaseView), null, defaultBindingMode: BindingMode.OneWayToSource);
        public static readonly BindableProperty CompletedCommandProperty = BindableProperty.Create("CompletedCommand", typeof(ICommand), typeof(MotionClassSelectionBaseView), null, defaultBindingMode: BindingMode.OneWayToSource);

        /// <summary>
        /// Backing field for SwitchStateCommand, built on first access so every caller shares one
        /// Command instance.
        /// </summary>
        protected ICommand switchStateCommand;

        public bool? State
        {
            get { return (bool?)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public ICommand CompletedCommand
        {
            get { return (ICommand)GetValue(CompletedCommandProperty); }
            set { SetValue(CompletedCommandProperty, value); }
        }

        public ICommand SwitchStateCommand =>
            switchStateCommand ?? (switchStateCommand = new Command(() =>
                                                                    {
                                                                        // With no Command assigned, the null-conditional
                                                                        // call makes executing this do nothing.
                                                                        Command?.Execute(MotionClassIndex);
                                                                    }));

        public MotionClassSelectionBaseView()
        {
            InitializeComponent();
        }
    }
}
