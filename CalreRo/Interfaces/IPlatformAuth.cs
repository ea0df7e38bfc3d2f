/*
 * Contract for Azure Mobile Services sign-in with a chosen provider, returning success as a bool,
 * plus restoring a cached authorization and clearing it.
 */
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;

namespace CalreRo.Interfaces
{
    public interface IPlatformAuth
    {
        Task<bool> AuthorizeAsync(MobileServiceAuthenticationProvider provider);

        bool LoadCachedAuthorization();

        Task ClearAuthorizationAsync();
    }
}
