/*
 * Ties a page's view model to the app status: while the owner is shown, the status must satisfy a
 * predicate, and when it does not, a supplied action runs. On NavigatedTo the current status is
 * checked once. If it already fails, the action is queued on the main thread; otherwise the
 * watcher listens to AppStatusChanged until the status fails or the owner is navigated away from.
 */
using Velromex.HpApp.Models;
using Prism.Navigation;
using System;
using Xamarin.Forms;

namespace Velromex.HpApp.ViewModels
{
    internal class AppStatusWatcher
    {
        /// <summary>
        /// Shorthand for a watcher whose only accepted status is appStatus.
        /// </summary>
        public AppStatusWatcher(ViewModelBase owner, IHpApp app, AppStatus appStatus, Action outStateAction)
            : this(owner, app, (s) => s == appStatus, outStateAction)
        {
        }

        public AppStatusWatcher(ViewModelBase owner, IHpApp app, Func<AppStatus, bool> statusCheckProc, Action outStateAction)
        {
            _owner = owner;
            _app = app;
            _statusCheckProc = statusCheckProc;
            _outStateAction = outStateAction;

            _owner.NavigatedTo += Owner_NavigatedTo;
            _owner.NavigatedFrom += Owner_NavigatedFrom;
        }

        private void Owner_NavigatedTo(object sender, EventArgs e)
        {
            if (!_statusCheckProc(_app.Status))
            {
                // Removes any handler left over from an earlier visit before the action is queued.
                _app.AppStatusChanged -= App_AppStatusChanged;

                Device.BeginInvokeOnMainThread(() =>
                {
                    _outStateAction();
                });
            }
            else
            {
                _app.AppStatusChanged += App_AppStatusChanged;
            }
        }

        private void Owner_NavigatedFrom(object sender, EventArgs e)
        {
            _app.AppStatusChanged -= App_AppStatusChanged;
        }

        private void App_AppStatusChanged(object sender, EventArgs e)
        {
            if (!_statusCheckProc(_app.Status))
            {
                // Unsubscribing first makes the action run at most once per visit; unlike the
                // NavigatedTo path, it runs on the thread that raised the event.
                _app.AppStatusChanged -= App_AppStatusChanged;
                _outStateAction();
            }
        }


        private ViewModelBase _owner;
        private IHpApp _app;
        private Func<AppStatus, bool> _statusCheckProc;
        private Action _outStateAction;
    }
}
