/*
 * A switch-style selection item that passes toggles to the inherited Command as its motion class
 * index. It also copies its index and IsBeBionic onto the embedded name control whenever those
 * bindable properties change.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MotionClassSwitchSelectionView : MotionClassSelectionBaseView
    {
        public MotionClassSwitchSelectionView()
        {
            this.InitializeComponent();
        }

        public bool State
        {
            get
            {
                // An unset or null StateProperty reads as false.
                return (((bool?)GetValue(MotionClassSelectionBaseView.StateProperty)) ?? false);
            }
            set
            {
                SetValue(MotionClassSelectionBaseView.StateProperty, value);
            }
        }

        /// <summary>
        /// The command is built on first access and then reused. It never sets State itself. It
        /// executes Command only when the switch value differs from State, so a switch that echoes
        /// the bound value triggers nothing.
        /// </summary>
        public ICommand SwitchStateCommand => this.switchStateCommand ?? (this.switchStateCommand = new RelayCommand<bool>((e) =>
        {
            if(e != this.State)
                this.Command?.Execute(this.MotionClassIndex);
        }));


        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Each matching property change is copied to the child control, so the shown name
            // follows the current index and IsBeBionic value.
            if(propertyName == MotionClassDetailsBaseView.MotionClassIndexProperty.PropertyName)
                this.controlMotionClassName.MotionClassIndex = this.MotionClassIndex;

            if(propertyName == MotionClassDetailsBaseView.IsBeBionicProperty.PropertyName)
                this.controlMotionClassName.IsBeBionic = this.IsBeBionic;
        }
    }
}
