namespace PririTia.aeConnectorWebmasterTools
{
    /// <summary>
    /// The connector under the name aeCore and the engine look connectors up by (g[35] + "aeConnectorWebmasterTools" + g[36]).
    /// </summary>
    internal class Connector : PririTia.alleLix.Connector
    {
        public Connector()
        {
        }
        public Connector(aeQuery query) : base(query)
        {
        }
    }
}
