// Replacement for the Acr.UserDialogs library (Acr.UserDialogs): ActionSheetConfig, the title and options of an action sheet.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    /// <summary>One option of an action sheet: its text and what it does.</summary>
    public class ActionSheetOption
    {
        /// <summary>An option with that text and action.</summary>
        public ActionSheetOption(string text, Action action)
        {
            Text = text;
            Action = action;
        }

        /// <summary>The option's text.</summary>
        public string Text { get; }

        /// <summary>What the option does (may be null).</summary>
        public Action Action { get; }
    }

    /// <summary>The title and options of an action sheet, built by chaining.</summary>
    public class ActionSheetConfig
    {
        private readonly List<ActionSheetOption> options = new List<ActionSheetOption>();

        /// <summary>The title, or null.</summary>
        public string Title { get; private set; }

        /// <summary>The ordinary options, in order.</summary>
        public IList<ActionSheetOption> Options
        {
            get { return options; }
        }

        /// <summary>The cancel option, or null.</summary>
        public ActionSheetOption Cancel { get; private set; }

        /// <summary>The destructive option, or null.</summary>
        public ActionSheetOption Destructive { get; private set; }

        /// <summary>Sets the title.</summary>
        public ActionSheetConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        /// <summary>Adds an ordinary option.</summary>
        public ActionSheetConfig Add(string text, Action action)
        {
            options.Add(new ActionSheetOption(text, action));
            return this;
        }

        /// <summary>Sets the cancel option.</summary>
        public ActionSheetConfig SetCancel(string text, Action action)
        {
            Cancel = new ActionSheetOption(text, action);
            return this;
        }

        /// <summary>Sets the destructive option.</summary>
        public ActionSheetConfig SetDestructive(string text, Action action)
        {
            Destructive = new ActionSheetOption(text, action);
            return this;
        }
    }
}
