/*
 * Gives the view model a callback that exports the spider chart control and stores the resulting
 * stream in the view model's CurrentStream.
 */
using System;
using System.Threading.Tasks;
using WelmeVel.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.MovementQuality
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MovementQualityView : BasicView
    {
        readonly MovementQualityViewModel viewModel;
        public MovementQualityView() 
        {
            InitializeComponent();
            
            viewModel = App.ViewModelLocator.MovementQualityViewModel;
            // The callback captures this view's chart, so it must be assigned after
            // InitializeComponent creates the control.
            viewModel.UpdateSpiderPlotStream = UpdateSpiderPlotStream;
        }

        private async Task UpdateSpiderPlotStream()
        {
            // CurrentStream is set only after the awaited export completes.
            var stream = await controlObSpiderChartView.Export();
            viewModel.CurrentStream = stream;
        }
    }
}
