// Stand-in for Xamarin.Forms' Android platform (the host): the alert and action sheet dialogs that
// DisplayAlert / DisplayActionSheet ask for (through MessagingCenter), kept open until answered.
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Device
{
    /// <summary>An open dialog: its title, message and buttons, and how it is answered.</summary>
    internal sealed class Dialog
    {
        public string Kind;
        public string Title;
        public string Message;
        public List<string> Buttons = new List<string>();
        public Action<string> Answer;
        public Action Cancel;
    }

    /// <summary>The open dialogs, newest last; the newest is the one answered.</summary>
    internal static class Dialogs
    {
        static readonly object subscriber = new object();
        static readonly List<Dialog> open = new List<Dialog>();

        /// <summary>The dialog on top, or null.</summary>
        internal static Dialog Top
        {
            get { return open.Count > 0 ? open[open.Count - 1] : null; }
        }

        /// <summary>How many dialogs are open.</summary>
        internal static int Count
        {
            get { return open.Count; }
        }

        /// <summary>Starts taking the alerts and action sheets of platform-enabled pages.</summary>
        internal static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) => Phone.RunOnMain(() => open.Add(FromAlert(args))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) => Phone.RunOnMain(() => open.Add(FromActionSheet(args))));
        }

        /// <summary>Stops taking them and forgets the open ones, unanswered.</summary>
        internal static void Reset()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            open.Clear();
        }

        /// <summary>Taps the top dialog's button with this text (any case); false when it has none.</summary>
        internal static bool Tap(string text)
        {
            var dialog = Top;
            var button = dialog == null ? null : dialog.Buttons.Find(b => string.Equals(b.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase));
            if (button == null)
            {
                return false;
            }
            open.Remove(dialog);
            dialog.Answer(button);
            return true;
        }

        /// <summary>Cancels the top dialog (the back button); false when none is open.</summary>
        internal static bool Back()
        {
            var dialog = Top;
            if (dialog == null)
            {
                return false;
            }
            open.Remove(dialog);
            dialog.Cancel();
            return true;
        }

        static Dialog FromAlert(AlertArguments args)
        {
            var dialog = new Dialog { Kind = "alert", Title = args.Title, Message = args.Message };
            if (args.Cancel != null)
            {
                dialog.Buttons.Add(args.Cancel);
            }
            if (args.Accept != null)
            {
                dialog.Buttons.Add(args.Accept);
            }
            dialog.Answer = button => args.SetResult(args.Accept != null && button == args.Accept);
            dialog.Cancel = () => args.SetResult(false);
            return dialog;
        }

        static Dialog FromActionSheet(ActionSheetArguments args)
        {
            var dialog = new Dialog { Kind = "action sheet", Title = args.Title };
            if (args.Buttons != null)
            {
                foreach (var button in args.Buttons)
                {
                    if (button != null)
                    {
                        dialog.Buttons.Add(button);
                    }
                }
            }
            if (args.Destruction != null)
            {
                dialog.Buttons.Add(args.Destruction);
            }
            if (args.Cancel != null)
            {
                dialog.Buttons.Add(args.Cancel);
            }
            dialog.Answer = button => args.SetResult(button);
            dialog.Cancel = () => args.SetResult(args.Cancel);
            return dialog;
        }
    }
}
