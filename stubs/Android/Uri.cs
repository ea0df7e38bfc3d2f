// Stand-in for the Android device (the host): Android.Net.Uri, a parsed URI reference.
namespace Android.Net
{
    /// <summary>A URI reference, kept as the text it was parsed from.</summary>
    public sealed class Uri
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        /// <summary>A URI from its text.</summary>
        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        /// <summary>The URI's text.</summary>
        public override string ToString()
        {
            return text;
        }
    }
}
