/*
 * An AppStatusWatcher whose out-of-state action calls AttachAppStatus on the current Application,
 * cast to App, instead of running a page-specific action.
 */
using Velromex.HpApp.Models;
using System;
using Xamarin.Forms;

namespace Velromex.HpApp.ViewModels
{
    internal class AutoNavigator : AppStatusWatcher
    {
        public AutoNavigator(ViewModelBase owner, IHpApp app, AppStatus appStatus)
            : this(owner, app, (s) => s == appStatus)
        {
        }

        /// <summary>
        /// If Application.Current is not an App, the as-cast yields null and the call throws.
        /// </summary>
        public AutoNavigator(ViewModelBase owner, IHpApp app, Func<AppStatus, bool> statusCheckProc)
            : base(owner, app, statusCheckProc, ()=>(Application.Current as App).AttachAppStatus())
        {
        }
    }
}
