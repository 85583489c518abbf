using System;
using System.Globalization;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.StandardControls.Behaviors;
using Xamarin.Forms;
using Xunit;

namespace WelmeVel.Tests.Controls
{
    [Collection("Android")]
    public class BehaviorTests
    {
        private class SelectedItemConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ((SelectedItemChangedEventArgs)value).SelectedItem;
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
        }

        [Fact]
        public async Task SelectingAListItemRunsTheBoundCommandWithTheConvertedItem()
        {
            FormsUi.Init();
            object selected = null;
            var viewModel = new { SelectDeviceCommand = new Command<object>(item => selected = item) };

            await FormsUi.Run(() =>
            {
                var list = new ListView { ItemsSource = new[] { "Hand 1", "Hand 2" } };
                var behavior = new EventToCommandBehavior { EventName = "ItemSelected", Converter = new SelectedItemConverter() };
                behavior.SetBinding(EventToCommandBehavior.CommandProperty, "SelectDeviceCommand");
                list.Behaviors.Add(behavior);
                list.BindingContext = viewModel;
                list.SelectedItem = "Hand 2";
            });

            Assert.Equal("Hand 2", selected);
        }
    }
}
