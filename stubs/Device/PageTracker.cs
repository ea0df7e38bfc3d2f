// Stand-in for Xamarin.Forms' Android platform (the host): which pages are shown, and their lifecycle
// (start, appearing, disappearing, platform-enabled) sent the way the platform sends it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Device
{
    /// <summary>Follows the application's MainPage, navigation stacks and tabs, on the main loop.</summary>
    internal static class PageTracker
    {
        static readonly List<Page> shown = new List<Page>();
        static readonly HashSet<Page> enabled = new HashSet<Page>();
        static readonly HashSet<Page> hooked = new HashSet<Page>();
        static Application application;
        static volatile bool refreshPending;

        /// <summary>The loaded application, or null.</summary>
        internal static Application Application
        {
            get { return application; }
        }

        /// <summary>The shown pages, from the MainPage down to the page on top (a container's current page follows it).</summary>
        internal static IReadOnlyList<Page> Shown
        {
            get { return shown; }
        }

        /// <summary>The page on top, or null.</summary>
        internal static Page Top
        {
            get { return shown.Count > 0 ? shown[shown.Count - 1] : null; }
        }

        /// <summary>Takes the application: once the activity is created, it is started and its MainPage shown.</summary>
        internal static void Load(Application app)
        {
            if (application != null)
            {
                application.PropertyChanged -= OnApplicationPropertyChanged;
            }
            application = app;
            application.PropertyChanged += OnApplicationPropertyChanged;
            Phone.Post(() =>
            {
                app.SendStart();
                Refresh();
            });
        }

        /// <summary>Brings the shown pages in line with the application: disappearing of the pages left, appearing of the new ones.</summary>
        internal static void Refresh()
        {
            refreshPending = false;
            if (application == null)
            {
                return;
            }
            var tree = new HashSet<Page>();
            Collect(application.MainPage, tree);
            Enable(tree);
            Hook(tree);

            var wanted = new List<Page>();
            for (var page = application.MainPage; page != null && !wanted.Contains(page); page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                wanted.Add(page);
            }
            var same = 0;
            while (same < shown.Count && same < wanted.Count && shown[same] == wanted[same])
            {
                same++;
            }
            var old = new List<Page>(shown);
            shown.Clear();
            shown.AddRange(wanted);
            for (var i = old.Count - 1; i >= same; i--)
            {
                old[i].SendDisappearing();
            }
            for (var i = same; i < wanted.Count; i++)
            {
                wanted[i].SendAppearing();
            }
        }

        /// <summary>Stops: disappearing of the shown pages, then the application sleeps; the tracker forgets it all.</summary>
        internal static void Sleep()
        {
            for (var i = shown.Count - 1; i >= 0; i--)
            {
                shown[i].SendDisappearing();
            }
            application?.SendSleep();
        }

        /// <summary>Forgets the application and unhooks its pages.</summary>
        internal static void Reset()
        {
            if (application != null)
            {
                application.PropertyChanged -= OnApplicationPropertyChanged;
            }
            Hook(new HashSet<Page>());
            enabled.Clear();
            shown.Clear();
            application = null;
            refreshPending = false;
        }

        static void Schedule()
        {
            if (refreshPending)
            {
                return;
            }
            refreshPending = true;
            Phone.Post(Refresh);
        }

        static void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
            {
                Schedule();
            }
        }

        static void OnNavigationRequested(object sender, NavigationRequestedEventArgs e)
        {
            Schedule();
        }

        /// <summary>As the renderer's push: PushAsync completes once the new page is shown.</summary>
        static void OnPushRequested(object sender, NavigationRequestedEventArgs e)
        {
            var shownTask = new TaskCompletionSource<bool>();
            e.Task = shownTask.Task;
            Phone.Post(() =>
            {
                try
                {
                    Refresh();
                }
                finally
                {
                    shownTask.TrySetResult(true);
                }
            });
        }

        static void OnPagesChanged(object sender, EventArgs e)
        {
            Schedule();
        }

        /// <summary>The page and every page it holds: a navigation stack, tabs.</summary>
        static void Collect(Page page, HashSet<Page> into)
        {
            if (page == null || !into.Add(page))
            {
                return;
            }
            if (page is NavigationPage navigation)
            {
                foreach (var child in navigation.Pages)
                {
                    Collect(child, into);
                }
            }
            else if (page is MultiPage<Page> multi)
            {
                foreach (var child in multi.Children)
                {
                    Collect(child, into);
                }
            }
        }

        /// <summary>Pages with a place on the screen are platform-enabled (their alerts are delivered); pages removed are not.</summary>
        static void Enable(HashSet<Page> tree)
        {
            foreach (var page in tree)
            {
                if (enabled.Add(page))
                {
                    page.IsPlatformEnabled = true;
                }
            }
            enabled.RemoveWhere(page =>
            {
                if (tree.Contains(page))
                {
                    return false;
                }
                page.IsPlatformEnabled = false;
                return true;
            });
        }

        /// <summary>Listens to the containers in the tree, as their renderers do.</summary>
        static void Hook(HashSet<Page> tree)
        {
            foreach (var page in tree)
            {
                if ((page is NavigationPage || page is MultiPage<Page>) && hooked.Add(page))
                {
                    Subscribe(page, true);
                }
            }
            hooked.RemoveWhere(page =>
            {
                if (tree.Contains(page))
                {
                    return false;
                }
                Subscribe(page, false);
                return true;
            });
        }

        static void Subscribe(Page page, bool on)
        {
            if (page is INavigationPageController navigation)
            {
                if (on)
                {
                    navigation.PushRequested += OnPushRequested;
                    navigation.PopRequested += OnNavigationRequested;
                    navigation.PopToRootRequested += OnNavigationRequested;
                    navigation.RemovePageRequested += OnNavigationRequested;
                    navigation.InsertPageBeforeRequested += OnNavigationRequested;
                }
                else
                {
                    navigation.PushRequested -= OnPushRequested;
                    navigation.PopRequested -= OnNavigationRequested;
                    navigation.PopToRootRequested -= OnNavigationRequested;
                    navigation.RemovePageRequested -= OnNavigationRequested;
                    navigation.InsertPageBeforeRequested -= OnNavigationRequested;
                }
            }
            else if (page is MultiPage<Page> multi)
            {
                if (on)
                {
                    multi.CurrentPageChanged += OnPagesChanged;
                    multi.PagesChanged += OnPagesChanged;
                }
                else
                {
                    multi.CurrentPageChanged -= OnPagesChanged;
                    multi.PagesChanged -= OnPagesChanged;
                }
            }
        }
    }
}
