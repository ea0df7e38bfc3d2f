// Replacement for the Azure Mobile Apps client (Microsoft.WindowsAzure.MobileServices): the sign-in providers.
namespace Microsoft.WindowsAzure.MobileServices
{
    /// <summary>The identity providers a user can sign in with.</summary>
    public enum MobileServiceAuthenticationProvider
    {
        MicrosoftAccount,
        Google,
        Twitter,
        Facebook,
        WindowsAzureActiveDirectory
    }
}
