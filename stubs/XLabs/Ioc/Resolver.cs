// Replacement for the XLabs library (XLabs.Ioc): the static resolver the app asks for its platform services.
namespace XLabs.Ioc
{
    /// <summary>Gives the object registered for a type.</summary>
    public interface IResolver
    {
        /// <summary>The object registered for T, or null when there is none.</summary>
        T Resolve<T>() where T : class;
    }

    /// <summary>The app-wide resolver, set once the platform has registered its services.</summary>
    public static class Resolver
    {
        private static volatile IResolver current;

        /// <summary>The object registered for T, or null when nothing is registered or no resolver is set.</summary>
        public static T Resolve<T>() where T : class
        {
            var resolver = current;
            return resolver == null ? null : resolver.Resolve<T>();
        }

        /// <summary>Replaces the current resolver.</summary>
        public static void SetResolver(IResolver resolver)
        {
            current = resolver;
        }
    }
}
