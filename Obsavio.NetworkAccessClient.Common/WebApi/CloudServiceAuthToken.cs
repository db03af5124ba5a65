/*
 * Holds an account id and session token that never change after construction; the provider joins
 * them into request paths.
 */
namespace Obsavio.NetworkAccessClient.Common.WebApi
{
    public class CloudServiceAuthToken
    {
        private readonly string _accountId;
        private readonly string _sessionToken;

        public CloudServiceAuthToken(string id, string session)
        {
            _accountId    = id;
            _sessionToken = session;
        }

        public string AccountId => _accountId;
        public string SessionToken => _sessionToken;
    }
}
