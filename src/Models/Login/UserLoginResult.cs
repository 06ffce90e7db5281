using PogoLT.Models.Gmail;

namespace PogoLT.Models.Login
{
    /// <summary>
    /// Represents the result of a user login along with the user's profile.
    /// </summary>
    public class UserLoginResult
    {
        public UserLoginResult()
        {
            userProfile = new UserProfile();
        }

        /// <summary>
        /// Gets or sets whether the login succeeded.
        /// </summary>
        public bool result { get; set; }

        /// <summary>
        /// Gets or sets the profile of the logged in user.
        /// </summary>
        public UserProfile userProfile { get; set; }
    }
}
