// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android is not usable without Android):
// Forms.Init gives Xamarin.Forms its platform services headless, and the activity base hosts the
// application: it follows the page on screen (appearing/disappearing), holds alerts and routes back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
            {
                return;
            }
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            ExpressionSearch.Default = new ExpressionSearcher();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        /// <summary>
        /// Finds the objects of a type that a constraint expression reads, so layouts follow them.
        /// </summary>
        sealed class ExpressionSearcher : System.Linq.Expressions.ExpressionVisitor, IExpressionSearch
        {
            readonly List<object> _found = new List<object>();
            Type _type;

            public List<T> FindObjects<T>(System.Linq.Expressions.Expression expression) where T : class
            {
                _found.Clear();
                _type = typeof(T);
                Visit(expression);
                return _found.OfType<T>().ToList();
            }

            protected override System.Linq.Expressions.Expression VisitMember(System.Linq.Expressions.MemberExpression node)
            {
                if (node.Expression is System.Linq.Expressions.ConstantExpression constant && node.Member is System.Reflection.FieldInfo field)
                {
                    var value = field.GetValue(constant.Value);
                    if (_type.IsInstanceOfType(value))
                    {
                        _found.Add(value);
                    }
                }
                return base.VisitMember(node);
            }
        }

        sealed class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed screen values in this stub, unlike Xamarin.Forms on Android, which reads them
            /// from the device's display metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        /// <summary>
        /// Application.Properties, kept in the app's data folder across runs.
        /// </summary>
        sealed class PropertiesStore : IDeserializer
        {
            static string FilePath => Path.Combine(Android.App.Launcher.DataDirectory, "PropertyStore.forms");

            static readonly System.Runtime.Serialization.DataContractSerializer Serializer =
                new System.Runtime.Serialization.DataContractSerializer(typeof(Dictionary<string, object>));

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                if (!File.Exists(FilePath))
                {
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
                using var stream = File.OpenRead(FilePath);
                return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)Serializer.ReadObject(stream));
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                using var stream = File.Create(FilePath);
                Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
                return Task.CompletedTask;
            }
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// An empty dictionary in this stub, while on Android Xamarin.Forms fills it with the
            /// system styles that Device.Styles refers to.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        sealed class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

            public string RuntimePlatform => Simulator.Phone.Current.Platform;

            /// <summary>
            /// Always Light in this stub, while on Android the value follows the system's night
            /// mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

            public Ticker CreateTicker() => new LooperTicker();

            public System.Reflection.Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            public string GetMD5Hash(string input) => GetHash(input);

            /// <summary>
            /// Fixed sizes that ignore targetElementType and useOldSizes here, while Xamarin.Forms
            /// on Android takes both into account when it picks a size.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    case NamedSize.Header: return 14;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>
            /// Always throws in this stub, where Xamarin.Forms on Android fetches the stream over
            /// HTTP.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                throw new NotSupportedException("No network on this phone");

            /// <summary>
            /// Throws here, unlike Xamarin.Forms on Android, which returns an isolated storage
            /// store for the app.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("Use the data folder");

            /// <summary>
            /// Only logs the uri in this stub, while on Android it starts an activity that views
            /// the uri.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine($"[Android] open uri: {uri}");

            /// <summary>
            /// Calls back on the main thread every interval while the callback returns true.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Looper.MainLooper.Post(() =>
                {
                    if (timer != null && !callback())
                    {
                        timer.Dispose();
                        timer = null;
                    }
                }), null, interval, interval);
            }

            public void QuitApplication() => Looper.MainLooper.Quit();

            /// <summary>
            /// Always a zero size here, whereas on Android the element's renderer measures its
            /// native view within the constraints.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(0, 0));
        }

        /// <summary>
        /// Animation frames every 16 ms on the main thread.
        /// </summary>
        sealed class LooperTicker : Ticker
        {
            Timer _timer;

            protected override void EnableTimer() =>
                _timer = new Timer(_ => Looper.MainLooper.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Hosts the Xamarin.Forms application in the activity.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application _application;
        bool _started;
        Page _shown;

        /// <summary>
        /// The alert the app is showing, until it is answered.
        /// </summary>
        public static AlertArguments CurrentAlert { get; private set; }

        /// <summary>
        /// The page on screen (the top modal page, or the main page, inside any navigation page).
        /// </summary>
        public static Page CurrentPage { get; private set; }

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                CurrentAlert = alert;
                alert.Result.Task.ContinueWith(_ => Looper.MainLooper.Post(() =>
                {
                    if (CurrentAlert == alert)
                    {
                        CurrentAlert = null;
                    }
                }));
            });
            Looper.MainLooper.Idle += FollowScreen;
            FollowScreen();
        }

        /// <summary>
        /// Sends disappearing and appearing when the page on screen changes, as the renderers would.
        /// </summary>
        void FollowScreen()
        {
            if (_application == null || Application.Current != _application)
            {
                return;
            }
            var main = _application.MainPage;
            var top = main == null ? null : main.Navigation.ModalStack.LastOrDefault() ?? main;
            var page = top;
            while (page is NavigationPage holder && holder.CurrentPage != null)
            {
                page = holder.CurrentPage;
            }
            foreach (var shown in new[] { main, top, page })
            {
                // A renderer marks what it shows as platform-enabled; pages hold alerts until then.
                if (shown != null)
                {
                    shown.IsPlatformEnabled = true;
                }
            }
            if (page != _shown)
            {
                _shown?.SendDisappearing();
                _shown = page;
                CurrentPage = page;
                page?.SendAppearing();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!_started)
            {
                _started = true;
                _application?.SendStart();
            }
            else
            {
                _application?.SendResume();
            }
        }

        protected override void OnStop()
        {
            _application?.SendSleep();
            base.OnStop();
        }

        /// <summary>
        /// The page on top handles back first; if it does not, the activity does.
        /// </summary>
        public override void OnBackPressed()
        {
            var main = _application?.MainPage;
            var top = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            if (top != null && top.SendBackButtonPressed())
            {
                return;
            }
            base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>
    /// Base of the app's button renderer. No renderer is created on this host.
    /// </summary>
    public class ButtonRenderer : global::Android.Views.ViewGroup
    {
        public ButtonRenderer(Context context) => Context = context;

        public Button Element { get; private set; }

        public global::Android.Widget.Button Control { get; private set; }

        protected virtual global::Android.Widget.Button CreateNativeControl() => new global::Android.Widget.Button { Context = Context };

        protected virtual void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            Element = e.NewElement;
            Control ??= CreateNativeControl();
        }

        protected virtual void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        protected virtual void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }
    }

    /// <summary>
    /// Base of the app's Android effects. Effects attach only to rendered elements, so none attach here.
    /// </summary>
    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View>
    {
    }

    public static class ResourceManager
    {
        /// <summary>
        /// Always 0 and null in this stub, unlike Xamarin.Forms on Android, which looks the name up
        /// in the app's drawable resources.
        /// </summary>
        public static int GetDrawableByName(string name) => 0;

        public static global::Android.Graphics.Drawables.Drawable GetDrawable(Context context, string name) => null;
    }

    public static class ContextExtensions
    {
        public static double FromPixels(this Context context, double pixels) =>
            pixels / context.Resources.DisplayMetrics.Density;
    }

    public static class FontExtensions
    {
        /// <summary>
        /// Always the default typeface in this stub, while on Android the font's family and
        /// attributes pick the typeface.
        /// </summary>
        public static global::Android.Graphics.Typeface ToTypeface(this Font font) => global::Android.Graphics.Typeface.Default;

        public static float ToScaledPixel(this Font font) => (float)font.FontSize;
    }
}
