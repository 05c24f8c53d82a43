/*
 * A plain holder for the five service settings, which ConfigFile stores field by field and
 * ConfigurationManager fills with defaults.
 */
using MideTec.Cryptography.DES;

namespace JalneLio.Configuration
{
    class Configuration
    {
        public string HttpHost { get; set; }
        public int HttpPort { get; set; }
        public int VideoComplexPingTimeout { get; set; }
        public int VideoComplexResponseTimeout { get; set; }
        public string AdminPassword { get; set; }

        public Configuration() {}
    }
}
