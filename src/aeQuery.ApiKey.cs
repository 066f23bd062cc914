namespace PririTia
{
    public partial class aeQuery
    {
        // The key the connector adds to its list requests: the one the account store keeps (GoogleAccounts.ApiKey).
        internal string ApiKey => alleLix.GoogleAccounts.ApiKey;
    }
}
