namespace PririTia
{
    public partial class aeQuery
    {
        // The key the connector adds to its list requests: the one the account store keeps (AeqJzB.AeQjZg).
        internal string ApiKey => alleLix.GoogleAccounts.ApiKey;
    }
}
