// Stand-in for Xamarin.Forms' Android platform (the host): the system resources every Application asks for.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>Gives the application an empty system resource dictionary.</summary>
    internal sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }
}
