namespace CalreRo.Model
{
    /// <summary>
    /// The signed-in user.
    /// </summary>
    public static class UserState
    {
        /// <summary>
        /// The signed-in user's id, or null when signed out.
        /// </summary>
        public static string UserId
        {
            get { return App.AuthenticatedUser == null ? null : App.AuthenticatedUser.UserId; }
        }
    }
}
