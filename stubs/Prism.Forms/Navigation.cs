// Replacement for Prism's page navigation (Prism is not served here); written from the app's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public class NavigationParameters : Dictionary<string, object>
    {
        /// <summary>
        /// A missing key gives null.
        /// </summary>
        public new object this[string key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }

    public interface INavigatingAware
    {
        void OnNavigatingTo(NavigationParameters parameters);
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(NavigationParameters parameters);

        void OnNavigatedTo(NavigationParameters parameters);
    }

    public interface INavigationAware : INavigatingAware, INavigatedAware
    {
    }

    public interface IDestructible
    {
        void Destroy();
    }

    /// <summary>
    /// Only string targets exist here, whereas Prism's navigation service also accepts Uri targets.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// "/A/B" replaces the main page with A holding B; "A/B" pushes from the calling page,
        /// modally when asked or when it is not inside a navigation page. Empty segments are skipped.
        /// </summary>
        Task NavigateAsync(string name, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        Task GoBackAsync(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
    }

    public class PageNavigationService : INavigationService
    {
        /// <summary>
        /// While the service moves pages itself, the system's pop events are not reported again.
        /// </summary>
        internal static int Busy;

        readonly IContainerProvider _container;

        public PageNavigationService(IContainerProvider container, Page page)
        {
            _container = container;
            Page = page;
        }

        public Page Page { get; }

        static Application App => Application.Current;

        public async Task NavigateAsync(string name, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            parameters ??= new NavigationParameters();
            var created = new List<Page>();
            Busy++;
            try
            {
                // Each segment must be a page name; Prism also reads query parameters after a '?'
                // in a segment, but here the '?' part stays in the name, so the lookup throws
                // KeyNotFoundException.
                foreach (var segment in name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var page = (Page)_container.Resolve(((ContainerExtension)_container).GetPageType(segment));
                    Aware<INavigatingAware>(page, a => a.OnNavigatingTo(parameters));
                    if (created.LastOrDefault() is NavigationPage holder)
                    {
                        await holder.PushAsync(page, false);
                    }
                    else if (created.Count > 0)
                    {
                        await created.Last().Navigation.PushModalAsync(page, false);
                    }
                    created.Add(page);
                }
                if (created.Count == 0)
                {
                    return;
                }
                var previous = CurrentPage();
                var first = created[0];
                if (name.StartsWith("/") || App.MainPage == null)
                {
                    var old = ShownPages().ToList();
                    while (App.MainPage?.Navigation.ModalStack.Count > 0)
                    {
                        await App.MainPage.Navigation.PopModalAsync(false);
                    }
                    App.MainPage = first;
                    if (previous != null)
                    {
                        Aware<INavigatedAware>(previous, a => a.OnNavigatedFrom(parameters));
                    }
                    old.ForEach(p => Aware<IDestructible>(p, a => a.Destroy()));
                }
                else
                {
                    var from = Page ?? previous;
                    if (useModalNavigation != true && from.Parent is NavigationPage)
                    {
                        await from.Navigation.PushAsync(first, animated);
                    }
                    else
                    {
                        await from.Navigation.PushModalAsync(first, animated);
                    }
                    Aware<INavigatedAware>(previous, a => a.OnNavigatedFrom(parameters));
                }
                created.ForEach(p => Aware<INavigatedAware>(p, a => a.OnNavigatedTo(parameters)));
            }
            finally
            {
                Busy--;
            }
        }

        public async Task GoBackAsync(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            parameters ??= new NavigationParameters();
            Page popped;
            Busy++;
            try
            {
                var modal = useModalNavigation ?? !(Page.Parent is NavigationPage holder && holder.StackDepth > 1);
                popped = modal ? await Page.Navigation.PopModalAsync(animated) : await Page.Navigation.PopAsync(animated);
            }
            finally
            {
                Busy--;
            }
            Returned(popped, parameters);
        }

        /// <summary>
        /// Tells the pages that left and the page shown again, after any pop.
        /// </summary>
        internal static void Returned(Page popped, NavigationParameters parameters)
        {
            if (popped == null)
            {
                return;
            }
            Aware<INavigatedAware>(Leaf(popped), a => a.OnNavigatedFrom(parameters));
            foreach (var page in Tree(popped))
            {
                Aware<IDestructible>(page, a => a.Destroy());
            }
            var current = CurrentPage();
            if (current != null)
            {
                Aware<INavigatedAware>(current, a => a.OnNavigatedTo(parameters));
            }
        }

        /// <summary>
        /// The page the user sees: the top modal page, or the main page, inside any navigation page.
        /// </summary>
        internal static Page CurrentPage()
        {
            var main = App?.MainPage;
            return main == null ? null : Leaf(main.Navigation.ModalStack.LastOrDefault() ?? main);
        }

        static Page Leaf(Page page) => page is NavigationPage holder && holder.CurrentPage != null ? Leaf(holder.CurrentPage) : page;

        static IEnumerable<Page> Tree(Page page) =>
            new[] { page }.Concat(page is NavigationPage holder ? holder.Navigation.NavigationStack.SelectMany(Tree) : Enumerable.Empty<Page>());

        static IEnumerable<Page> ShownPages() =>
            App.MainPage == null ? Enumerable.Empty<Page>() : Tree(App.MainPage).Concat(App.MainPage.Navigation.ModalStack.SelectMany(Tree));

        static void Aware<T>(Page page, Action<T> action) where T : class
        {
            if (page is T viewAware)
            {
                action(viewAware);
            }
            if (page.BindingContext is T modelAware)
            {
                action(modelAware);
            }
        }
    }
}

namespace Prism.Behaviors
{
    using Prism.Navigation;

    /// <summary>
    /// Reports the pops the system makes on its own (the back button) to the pages involved.
    /// </summary>
    public class NavigationPageSystemGoBackBehavior
    {
        /// <summary>
        /// Prism's behavior of this name is a Xamarin.Forms behavior attached to each
        /// NavigationPage, whereas here a single static call hooks the application's modal pops and
        /// every NavigationPage added under it.
        /// </summary>
        public static void Attach(Application app)
        {
            app.ModalPopped += (s, e) => SystemPopped(e.Modal);
            app.DescendantAdded += (s, e) =>
            {
                if (e.Element is NavigationPage holder)
                {
                    holder.Popped -= OnPopped;
                    holder.Popped += OnPopped;
                }
            };
        }

        static void OnPopped(object sender, NavigationEventArgs e) => SystemPopped(e.Page);

        static void SystemPopped(Page page)
        {
            if (PageNavigationService.Busy == 0)
            {
                PageNavigationService.Returned(page, new NavigationParameters());
            }
        }
    }
}
