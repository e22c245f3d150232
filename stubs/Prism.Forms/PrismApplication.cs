// Replacement for Prism's application base and services (Prism is not served here); written from the app's callers.
using System.Threading.Tasks;
using Prism.Behaviors;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism.DryIoc
{
    public abstract class PrismApplication : Application
    {
        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            var container = new ContainerExtension();
            // Only these three services are registered before the platform initializer in this
            // stub, whereas Prism's own application also registers others, such as
            // IEventAggregator and a navigation service.
            container.RegisterInstance<IContainerProvider>(container);
            container.RegisterInstance<IDependencyService>(new DependencyServiceWrapper());
            container.RegisterInstance<IPageDialogService>(new PageDialogService());
            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            Container = container;
            NavigationService = new PageNavigationService(container, null);
            NavigationPageSystemGoBackBehavior.Attach(this);
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}

namespace Prism.Services
{
    public interface IDependencyService
    {
        T Get<T>() where T : class;
    }

    public interface IPageDialogService
    {
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);

        Task DisplayAlertAsync(string title, string message, string cancelButton);
    }

    class DependencyServiceWrapper : IDependencyService
    {
        public T Get<T>() where T : class => DependencyService.Get<T>();
    }

    class PageDialogService : IPageDialogService
    {
        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) =>
            Application.Current.MainPage.DisplayAlert(title, message, acceptButton, cancelButton);

        public Task DisplayAlertAsync(string title, string message, string cancelButton) =>
            Application.Current.MainPage.DisplayAlert(title, message, cancelButton);
    }
}
