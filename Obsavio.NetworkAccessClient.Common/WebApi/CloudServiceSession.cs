// CloudServiceSession contains account and session info for using a cloud service data provider.  
// Typically parsed out of a VPN client configuration file. It optionally supports validation
// via the data provider that returned it - at least initially.

namespace Obsavio.NetworkAccessClient.Common.WebApi
{
    public class CloudServiceSession
    {
        public CloudServiceSession(IDataProvider dataProvider, CloudServiceAuthToken authToken)
        {
            DataProvider = dataProvider;
            AuthToken    = authToken;
        }

        /// <summary>
        /// DataProvider and AuthToken are set only by the constructor; neither is checked for null,
        /// so a null token surfaces later when an id or token is read.
        /// </summary>
        public IDataProvider      DataProvider { get; private set; }
        public CloudServiceAuthToken AuthToken { get; private set; }

        /// <summary>
        /// Always returns true; IsValid delegates here, so any check added later applies to both.
        /// </summary>
        public bool Validate()
        {
            // Currently have no way of externally validating cgen account id/session token - so they're always valid.

            return true;
        }

        private bool IsValid => Validate();

        /// <summary>
        /// Throws NullReferenceException if the session was built with a null AuthToken.
        /// </summary>
        public string GetAccountId()
        {
            return AuthToken.AccountId;
        }

        public string GetSessionToken()
        {
            return AuthToken.SessionToken;
        }

    }
}
