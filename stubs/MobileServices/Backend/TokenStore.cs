// Stand-in for the app's mobile backend (a server we can't have): the sign-in tokens it issued, kept in the
// data folder so a cached sign-in is still accepted after a restart.
using System;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace MobileServices.Backend
{
    /// <summary>Issued tokens (token to user id), in Backend/tokens.json of the data folder.</summary>
    internal static class TokenStore
    {
        const string FileName = "tokens.json";

        /// <summary>Issues a new random token for the user.</summary>
        public static string Issue(string userId)
        {
            var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            lock (MobileBackend.FileLock)
            {
                var tokens = (JObject)MobileBackend.ReadFile(FileName, new JObject());
                tokens[token] = userId;
                MobileBackend.WriteFile(FileName, tokens);
            }
            return token;
        }

        /// <summary>The user the token was issued to, or null for a token never issued.</summary>
        public static string UserOf(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            lock (MobileBackend.FileLock)
            {
                var tokens = (JObject)MobileBackend.ReadFile(FileName, new JObject());
                return (string)tokens[token];
            }
        }
    }
}
