// Replacement for the Acr.UserDialogs library (Acr.UserDialogs): UserDialogs.Instance, shown through the shown page's DisplayAlert / DisplayActionSheet.
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    /// <summary>Gives the app's dialogs.</summary>
    public static class UserDialogs
    {
        private static readonly IUserDialogs Dialogs = new FormsUserDialogs();

        /// <summary>The dialogs of this device.</summary>
        public static IUserDialogs Instance
        {
            get { return Dialogs; }
        }
    }

    /// <summary>Dialogs shown on the page the user sees, on the main thread.</summary>
    internal sealed class FormsUserDialogs : IUserDialogs
    {
        private const string DefaultOk = "OK";
        private const string DefaultCancel = "Cancel";

        public void Alert(string message, string title = null, string okText = null)
        {
            Report(AlertAsync(message, title, okText));
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            return OnMainThread(async page =>
            {
                await page.DisplayAlert(title, message, okText ?? DefaultOk);
                return true;
            });
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            return OnMainThread(page => page.DisplayAlert(title, message, okText ?? DefaultOk, cancelText ?? DefaultCancel));
        }

        public void ActionSheet(ActionSheetConfig config)
        {
            var cancel = config.Cancel;
            var destructive = config.Destructive;
            var buttons = config.Options.Select(o => o.Text).ToArray();
            var shown = OnMainThread(page => page.DisplayActionSheet(config.Title, cancel?.Text, destructive?.Text, buttons));

            shown.ContinueWith(t =>
            {
                var answer = t.Result;
                ActionSheetOption option;
                if (answer == null || (cancel != null && answer == cancel.Text))
                {
                    // A dismissed sheet counts as cancelled.
                    option = cancel;
                }
                else if (destructive != null && answer == destructive.Text)
                {
                    option = destructive;
                }
                else
                {
                    // Options are matched by their text, so when two options share a text, the
                    // first one's action runs.
                    option = config.Options.FirstOrDefault(o => o.Text == answer);
                }

                if (option != null && option.Action != null)
                {
                    Device.BeginInvokeOnMainThread(option.Action);
                }
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
            Report(shown);
        }

        /// <summary>Runs the dialog on the main thread against the shown page, completing with the page's answer.</summary>
        private static Task<T> OnMainThread<T>(Func<Page, Task<T>> show)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Acr.UserDialogs draws native dialogs on the current Android activity, but this stub
            // needs a Xamarin.Forms page. With no page shown, the task fails, and Alert and
            // ActionSheet only write that failure to the console.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var page = ShownPage();
                    if (page == null)
                    {
                        throw new InvalidOperationException("No page is shown to show the dialog on.");
                    }
                    done.TrySetResult(await show(page));
                }
                catch (Exception e)
                {
                    done.TrySetException(e);
                }
            });
            return done.Task;
        }

        /// <summary>The top modal page, else the main page, going down into navigation and tabbed pages' current pages.</summary>
        private static Page ShownPage()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
            {
                return null;
            }

            var modals = main.Navigation.ModalStack;
            var page = modals.Count > 0 ? modals[modals.Count - 1] : main;
            while (true)
            {
                if (page is NavigationPage navigation && navigation.CurrentPage != null)
                {
                    page = navigation.CurrentPage;
                }
                else if (page is TabbedPage tabs && tabs.CurrentPage != null)
                {
                    page = tabs.CurrentPage;
                }
                else
                {
                    return page;
                }
            }
        }

        /// <summary>Writes a failure of a dialog nobody awaits to the console.</summary>
        private static void Report(Task task)
        {
            task.ContinueWith(t => Console.WriteLine("Dialog failed: " + t.Exception.GetBaseException().Message),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
