/*
 * Platform-independent contract for a rate-the-app action taking one identifier string.
 */
namespace CalreRo.AppRater.Abstractions
{
    public interface IAppRater
    {
        void RateApp(string id);
    }
}
