/*
 * Supplies the service settings from a file named service.config in a given folder, with built-in
 * defaults as a fallback. Each GetConfiguration call rereads the file, so a value saved through
 * SetConfiguration is seen by the next read. When reading fails with an IOException, the defaults
 * are written to disk and then returned.
 */
using System.IO;


namespace JalneLio.Configuration
{
    class ConfigurationManager
    {
        private ConfigFile _configFile;
        
        public ConfigurationManager(string configPath)
        {
            // Only the folder comes from the caller; the file name is fixed.
            var configPathFile = Path.Combine(configPath, "service.config");
            _configFile = new ConfigFile(configPathFile);
        }

        public Configuration GetConfiguration()
        {
            Configuration config = null;

            try
            {
                config = _configFile.Read();
            }
            catch(IOException)
            {
                // Any IOException from Read leads here, including a missing file. The defaults are
                // then saved so that later reads find a file, and an error while saving them
                // propagates to the caller. Parse errors are not caught here.
                config = GetDefaultConfiguration();
                SetConfiguration(config);
            }

            return config;
        }

        public void SetConfiguration(Configuration configuration)
        {
            _configFile.Write(configuration);
        }

        private Configuration GetDefaultConfiguration()
        {
            return new Configuration
                       {
                           HttpPort = 7070,
                           HttpHost = "*",
                           VideoComplexPingTimeout = 100,
                           VideoComplexResponseTimeout = 100,
                           AdminPassword = "admin"
                       };
        }
    }
}
