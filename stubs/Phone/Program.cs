// Stand-in for the phone and Xamarin.Forms' Android platform: it does the host's part (what
// Forms.Init and the app's Android side hand in, alerts, clicks and taps) so that the app runs in a
// console, one typed command a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CalraNex;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public static class Program
    {
        static readonly string[] images = { "PhotoCanvas", "PhotoCanvasCopia", "PhotoCanvasCopia1",
            "PhotoCanvasCopia2", "PhotoCanvasCopia3", "PhotoCanvasCopia4", "PhotoCanvasCopia5",
            "canvasPar1", "canvasPar2" };
        static readonly object alerts = new object();

        public static void Main(string[] args)
        {
            var page = Start(args.Length > 0 ? args[0] : ".").MainPage;
            Console.WriteLine("commands: Photo, Add, Ok, Post, help, 1 to 5 (tap a candidate)");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Do(page, line.Trim());
                Console.WriteLine(Screen(page));
            }
        }

        /// <summary>
        /// Hands Forms its platform and the page its hooks, as a phone does, then starts the app;
        /// shares go into folder.
        /// </summary>
        public static App Start(string folder)
        {
            Device.PlatformServices = new PlatformServices();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new PlatformServices());
            DependencyService.RegisterSingleton<IPhoto>(new Gallery());
            DependencyService.RegisterSingleton<IShare>(new ShareSheet(folder));
            DependencyService.RegisterSingleton<IScreenshotManager>(new ScreenRenderer());
            MessagingCenter.Unsubscribe<Page, AlertArguments>(alerts, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(alerts, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"alert \"{alert.Title}\": {alert.Message} [{alert.Cancel}]");
                alert.SetResult(false);
            });
            var app = new App();
            // A renderer does this on a phone; DisplayAlert waits for it.
            app.MainPage.IsPlatformEnabled = true;
            return app;
        }

        /// <summary>
        /// A button's text clicks it, help taps the help image, 1 to 5 tap a candidate's thumbnail.
        /// </summary>
        public static void Do(Page page, string command)
        {
            var button = Tree(page).OfType<Button>().FirstOrDefault(b => b.Text == command);
            if (button != null)
                button.SendClicked();
            else if (command == "help")
                Tap(page.FindByName<Image>("imageHelp"));
            else if (command.Length == 1 && command[0] >= '1' && command[0] <= '5')
                Tap(page.FindByName<Image>("PhotoCanvasCopia" + command));
            else
                Console.WriteLine($"unknown command: {command}");
        }

        static void Tap(View view)
        {
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped(view);
        }

        /// <summary>
        /// The page's visible images and whether each holds a picture.
        /// </summary>
        public static string Screen(Page page)
        {
            var shown = images.Select(page.FindByName<Image>).Where(Shown);
            return "screen: " + string.Join(", ", shown.Select(i => $"{i.StyleId} {(i.Source == null ? "empty" : "picture")}"));
        }

        static bool Shown(Element element)
        {
            return !(element is VisualElement visual) || visual.IsVisible && Shown(visual.Parent);
        }

        static IEnumerable<Element> Tree(Element element)
        {
            return new[] { element }.Concat(element.LogicalChildren.SelectMany(Tree));
        }

        /// <summary>
        /// The visible images that hold a picture, in page order: those of a horizontal StackLayout
        /// make one row, each other one a row of its own.
        /// </summary>
        internal static IEnumerable<List<Image>> Rows(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return Enumerable.Empty<List<Image>>();
            if (element is Image image)
                return image.Source == null ? Enumerable.Empty<List<Image>>() : new[] { new List<Image> { image } };
            if (element is StackLayout layout && layout.Orientation == StackOrientation.Horizontal)
            {
                var row = layout.Children.OfType<Image>().Where(i => i.IsVisible && i.Source != null).ToList();
                return row.Count == 0 ? Enumerable.Empty<List<Image>>() : new[] { row };
            }
            return element.LogicalChildren.SelectMany(Rows);
        }
    }

    /// <summary>
    /// Forms' platform services on this console: the main thread is the caller's, and the browser
    /// prints the address it would open.
    /// </summary>
    class PlatformServices : IPlatformServices, ISystemResourcesProvider
    {
        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
        public void BeginInvokeOnMainThread(Action action) => action();
        public void OpenUriAction(Uri uri) => Console.WriteLine($"open {uri}");
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        public void QuitApplication() => Environment.Exit(0);
    }
}
