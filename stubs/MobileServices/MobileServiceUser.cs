// Replacement for the Azure Mobile Apps client (Microsoft.WindowsAzure.MobileServices): the signed-in user.
namespace Microsoft.WindowsAzure.MobileServices
{
    /// <summary>A user signed in to the mobile backend, with the token the backend issued.</summary>
    public class MobileServiceUser
    {
        /// <summary>Creates a user with the given id and no token yet.</summary>
        public MobileServiceUser(string userId)
        {
            UserId = userId;
        }

        /// <summary>The user's id on the backend, e.g. "sid:...".</summary>
        public string UserId { get; set; }

        /// <summary>The token sent with every call (the X-ZUMO-AUTH header).</summary>
        public string MobileServiceAuthenticationToken { get; set; }
    }
}
