namespace PririTia
{
    public partial class Aeqkwz
    {
        // The key the connector adds to its list requests: the one the account store keeps (AeqJzB.AeQjZg).
        internal string Aebgy => alleLix.AeqJzB.AeQjZg;
    }
}
