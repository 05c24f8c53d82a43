/*
 * Stores a Configuration as one encrypted file. Write joins the five settings into a tab-separated
 * line, encrypts it and replaces the file. Read checks that the file exists, reads all its bytes,
 * decrypts them and splits the text back into fields in the same order. Writer and reader share
 * only the path and that field order, so the two must change together.
 */
using MideTec.Cryptography;
using MideTec.Cryptography.DES;
using System;
using System.IO;

namespace JalneLio.Configuration
{
    class ConfigFile
    {
        private readonly string _configFilePath;
        /// <summary>
        /// Created together in the constructor with the decrypter below; a file written here can be
        /// read back only if the decrypter reverses this encrypter's output.
        /// </summary>
        private IEncrypter _encrypter;
        private IDecrypter _decrypter;

        public ConfigFile(string configFilePath)
        {
            _configFilePath = configFilePath;
            _encrypter = new Encrypter();
            _decrypter = new Decrypter();
        }

        public void Write(Configuration configuration)
        {
            // Example: host "*", port 7070 and both timeouts 100 give "*", "7070", "100", "100"
            // and then the password, joined by tabs.
            var configString = GetConfigStringByObject(configuration);
            var encrypted = _encrypter.Encrypt(configString);

            // File.Create truncates an existing file, so the old settings are gone once this line
            // runs, even if the write below fails.
            var fileStream = File.Create(_configFilePath);

            try
            {
                fileStream.Write(encrypted, 0, encrypted.Length);
            }
            finally
            {
                // Closing in finally releases the handle even when Write throws, so a later Read
                // or Write can open the file again.
                fileStream.Close();
            }
        }

        public Configuration Read()
        {
            // A missing file is reported as an IOException, which is the exception
            // ConfigurationManager catches to fall back to defaults.
            if (!ConfigFileExist())
            {
                throw new IOException("File is not created");
            }
            return GetConfigFromFile();
        }

        private string GetConfigStringByObject(Configuration configuration)
        {
            // The field order here is the index order ParseConfigString reads back. A tab inside
            // the host or the password would add fields and shift every later index.
            return string.Format("{0}\t{1}\t{2}\t{3}\t{4}",
                configuration.HttpHost, configuration.HttpPort, configuration.VideoComplexPingTimeout,
                configuration.VideoComplexResponseTimeout, configuration.AdminPassword);
        }

        private Configuration GetConfigFromFile()
        {
            string configString = ReadConfigFile();
            return ParseConfigString(configString);
        }

        private Configuration ParseConfigString(string configString)
        {
            // Fewer than five parts throws IndexOutOfRangeException, and a non-numeric port or
            // timeout makes Convert.ToInt32 throw FormatException. Neither is an IOException, so
            // neither triggers the default fallback in ConfigurationManager.
            var configParts = configString.Split(new[] {'\t'});

            return new Configuration
                       {
                           HttpHost = configParts[0],
                           HttpPort = Convert.ToInt32(configParts[1]),
                           VideoComplexPingTimeout = Convert.ToInt32(configParts[2]),
                           VideoComplexResponseTimeout = Convert.ToInt32(configParts[3]),
                           AdminPassword = configParts[4]
                       };
        }

        private string ReadConfigFile()
        {
            var fileStream = File.OpenRead(_configFilePath);

            // The buffer is sized to the whole file length because the payload is decrypted as one
            // block.
            var bytesFromFile = new byte[fileStream.Length];

            try
            {
                fileStream.Read(bytesFromFile, 0, bytesFromFile.Length);    
            }
            finally
            {
                fileStream.Close();
            }
            
            // Decryption runs after the stream is closed, so a decryption error cannot leave the
            // file open.
            return _decrypter.Decrypt(bytesFromFile);
        }

        private bool ConfigFileExist()
        {
            return File.Exists(_configFilePath);
        }
    }
}
