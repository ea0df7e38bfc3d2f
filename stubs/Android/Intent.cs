// Stand-in for the Android device (the host): Android.Content.Intent, a request to start another activity.
using System;
using System.Collections.Generic;
using System.Text;

namespace Android.Content
{
    /// <summary>An action to perform, with its data, MIME type and extras.</summary>
    public class Intent
    {
        /// <summary>Shows the data to the user.</summary>
        public const string ActionView = "android.intent.action.VIEW";

        /// <summary>Sends data to someone.</summary>
        public const string ActionSend = "android.intent.action.SEND";

        /// <summary>The e-mail addresses to send to (a string array).</summary>
        public const string ExtraEmail = "android.intent.extra.EMAIL";

        /// <summary>The subject line of a message.</summary>
        public const string ExtraSubject = "android.intent.extra.SUBJECT";

        /// <summary>The text to send.</summary>
        public const string ExtraText = "android.intent.extra.TEXT";

        readonly List<KeyValuePair<string, object>> extras = new List<KeyValuePair<string, object>>();

        /// <summary>An intent with an action.</summary>
        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>An intent with an action and the data it acts on.</summary>
        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>The action.</summary>
        public string Action { get; }

        /// <summary>The MIME type, or null.</summary>
        public string Type { get; private set; }

        /// <summary>The data, or null.</summary>
        public Android.Net.Uri Data { get; private set; }

        /// <summary>Adds a string extra.</summary>
        public Intent PutExtra(string name, string value)
        {
            SetExtra(name, value);
            return this;
        }

        /// <summary>Adds a string array extra.</summary>
        public Intent PutExtra(string name, string[] value)
        {
            SetExtra(name, value);
            return this;
        }

        /// <summary>Sets the MIME type; as on Android this clears the data.</summary>
        public Intent SetType(string type)
        {
            Type = type;
            Data = null;
            return this;
        }

        /// <summary>A string extra, or null.</summary>
        public string GetStringExtra(string name)
        {
            return GetExtra(name) as string;
        }

        /// <summary>A string array extra, or null.</summary>
        public string[] GetStringArrayExtra(string name)
        {
            return GetExtra(name) as string[];
        }

        /// <summary>Like Android's, with the extras written out: Intent { act=... dat=... typ=... extras={...} }.</summary>
        public override string ToString()
        {
            var text = new StringBuilder("Intent {");
            if (Action != null)
            {
                text.Append(" act=").Append(Action);
            }
            if (Data != null)
            {
                text.Append(" dat=").Append(Data);
            }
            if (Type != null)
            {
                text.Append(" typ=").Append(Type);
            }
            if (extras.Count > 0)
            {
                var parts = new List<string>();
                foreach (var extra in extras)
                {
                    var value = extra.Value is string[] array ? "[" + string.Join(", ", array) + "]" : Convert.ToString(extra.Value);
                    parts.Add(extra.Key + "=" + value);
                }
                text.Append(" extras={").Append(string.Join(", ", parts)).Append('}');
            }
            return text.Append(" }").ToString();
        }

        void SetExtra(string name, object value)
        {
            extras.RemoveAll(extra => extra.Key == name);
            extras.Add(new KeyValuePair<string, object>(name, value));
        }

        object GetExtra(string name)
        {
            foreach (var extra in extras)
            {
                if (extra.Key == name)
                {
                    return extra.Value;
                }
            }
            return null;
        }
    }
}
