using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using WelmeVel.Tests.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Xaml;
using Xunit;

namespace WelmeVel.Tests.Forms
{
    [Collection("Android")]
    public class TextScreenTests
    {
        private const string PageXaml = @"
<ContentPage xmlns='http://xamarin.com/schemas/2014/forms' Title='Hello'>
  <StackLayout>
    <Entry Placeholder='Name' Text='{Binding Name}' />
    <Button Text='Greet' Command='{Binding GreetCommand}' />
    <Label Text='{Binding Greeting}' />
    <ListView ItemsSource='{Binding Names}'>
      <ListView.ItemTemplate><DataTemplate><TextCell Text='{Binding .}' /></DataTemplate></ListView.ItemTemplate>
    </ListView>
    <Button Text='Details' Command='{Binding DetailsCommand}' />
  </StackLayout>
</ContentPage>";

        private static readonly List<string> Log = new List<string>();

        [Fact]
        public void ScriptTypesTapsOpensAModalPageAndGoesBackWhileTheActivityStartsSleepsAndResumesTheApp()
        {
            Log.Clear();
            StartActivity(() =>
            {
                var model = new GreeterModel();
                var details = new ContentPage { Title = "Details", Content = new Label { Text = "More about Ada" } };
                details.Appearing += (s, e) => Log.Add("details appear");
                model.DetailsCommand = new Command(() => Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(details));
                var page = new ContentPage { BindingContext = model }.LoadFromXaml(PageXaml);
                page.Appearing += (s, e) => Log.Add("hello appear");
                page.Disappearing += (s, e) => Log.Add("hello disappear");
                return page;
            });
            var output = new StringWriter();

            TextScreen.Run(new StringReader("# a comment\ntype 1 Ada\ntap 2\ntap 5\nback\nsleep\nresume\nquit\ntap 2\n"), output);

            string[] screens = output.ToString().Split("> ");
            Assert.Equal(8, screens.Length);
            Assert.Equal("== Hello ==\n[1] Entry(Name): \n[2] Button: Greet\n[3] Label: \n[4] Button: Details\n", screens[0].Replace("\r", ""));
            Assert.Contains("[1] Entry(Name): Ada", screens[1]);
            Assert.Contains("[3] Label: Hello Ada\n[4] Item: Ada\n[5] Button: Details", screens[2].Replace("\r", ""));
            Assert.Contains("== Details ==\n[1] Label: More about Ada", screens[3].Replace("\r", ""));
            Assert.Contains("== Hello ==", screens[4]);
            Assert.Equal(new[] { "start", "hello appear", "hello disappear", "details appear", "hello appear", "hello disappear", "sleep", "resume", "hello appear" }, Log);
        }

        [Fact]
        public async Task TimerCallbacksRunOnTheUiThreadUntilTheyReturnFalse()
        {
            StartActivity(() => new ContentPage());
            var onUiThread = new List<bool>();
            var stopped = new TaskCompletionSource<bool>();

            Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(10), () =>
            {
                onUiThread.Add(Looper.MainLooper.IsCurrentThread);
                if (onUiThread.Count < 3)
                    return true;
                stopped.SetResult(true);
                return false;
            });

            await stopped.Task.WaitAsync(TimeSpan.FromSeconds(5));
            await Task.Delay(50);
            Assert.Equal(new[] { true, true, true }, onUiThread);
        }

        /// <summary>As Android does: a main looper, then the activity created and started on it.</summary>
        private static void StartActivity(Func<Page> mainPage)
        {
            AndroidApp.Install();
            if (Looper.MainLooper == null)
            {
                using (var prepared = new ManualResetEventSlim())
                {
                    new Thread(() => { Looper.PrepareMainLooper(); prepared.Set(); Looper.Loop(); }) { IsBackground = true }.Start();
                    prepared.Wait();
                }
            }
            var activity = new TestActivity(mainPage);
            using (var started = new ManualResetEventSlim())
            {
                new Handler(Looper.MainLooper).Post(() =>
                {
                    new Instrumentation().CallActivityOnCreate(activity, null);
                    new Instrumentation().CallActivityOnStart(activity);
                    new Instrumentation().CallActivityOnResume(activity);
                    started.Set();
                });
                started.Wait();
            }
        }

        private class TestActivity : FormsAppCompatActivity
        {
            private readonly Func<Page> mainPage;

            public TestActivity(Func<Page> mainPage)
            {
                this.mainPage = mainPage;
            }

            protected override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                Xamarin.Forms.Forms.Init(this, savedInstanceState);
                LoadApplication(new LoggingApplication { MainPage = mainPage() });
            }
        }

        private class LoggingApplication : Xamarin.Forms.Application
        {
            protected override void OnStart() => Log.Add("start");
            protected override void OnSleep() => Log.Add("sleep");
            protected override void OnResume() => Log.Add("resume");
        }

        private class GreeterModel : BindableObject
        {
            private string name;
            private string greeting;

            public GreeterModel()
            {
                GreetCommand = new Command(() =>
                {
                    Greeting = "Hello " + Name;
                    Names.Add(Name);
                });
            }

            public string Name { get => name; set { name = value; OnPropertyChanged(); } }
            public string Greeting { get => greeting; set { greeting = value; OnPropertyChanged(); } }
            public ObservableCollection<string> Names { get; } = new ObservableCollection<string>();
            public Command GreetCommand { get; }
            public Command DetailsCommand { get; set; }
        }
    }
}
