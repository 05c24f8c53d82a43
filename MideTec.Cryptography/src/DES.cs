namespace MideTec.Cryptography.DES {
    /// <summary> 
    /// Provides static methods to validate Length of Keys and Ivs 
    /// </summary>
    internal class Validator {
        /// <summary> 
        /// Validate a Array of bytes 
        /// </summary> 
        /// <param name="key">Array of bytes</param> 
        /// <returns>Valid key</returns> 
        public static byte[] ValidateKey(byte[] key) {
            return ValidateKey(System.Text.Encoding.UTF8.GetString(key));
        }

        /// <summary> 
        /// Validate Key just return string with the requires length 
        /// </summary> 
        /// <param name="key">The key as string.</param> 
        /// <returns>Valid key</returns> 
        public static byte[] ValidateKey(string key) {

            int j = 0;

            /* Adding characters on the key */

            while(key.Length < 8) {
                key += key[j];
                j++;
            }

            /* getting only 8 chars on the key */

            if(key.Length > 8) {
                key = key.Substring(0, 8);
            }

            // get the bytes for the key string
            // encode the string and get its bytes
            return System.Text.Encoding.UTF8.GetBytes(key);
        }

        /// <summary> 
        /// Validate a Array of bytes 
        /// </summary> 
        /// <param name="iv">Array of bytes</param> 
        /// <returns>Valid iv</returns> 
        public static byte[] ValidateIV(byte[] iv) {
            return ValidateIV(System.Text.Encoding.UTF8.GetString(iv));
        }

        /// <summary> 
        /// Validate IV just return string with the requires length 
        /// </summary> 
        /// <param name="iv">The iv as string</param> 
        /// <returns>Valid iv</returns> 
        public static byte[] ValidateIV(string iv) {

            int j = 0;

            while(iv.Length < 8) {
                iv += iv[j];
                j++;
            }

            if(iv.Length > 8) {
                iv = iv.Substring(0, 8);

            }

            // get the bytes for the iv string
            // encode the string and get its bytes
            return System.Text.Encoding.UTF8.GetBytes(iv);
        }
    }

    public class Decrypter : IDecrypter {
        private string key;
        private string iv;

        public Decrypter() {
            key = System.Text.Encoding.ASCII.GetString(
                new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });

            iv = System.Text.Encoding.ASCII.GetString(
                new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 });
        }

        /* Uses DES */
        public string Decrypt(byte[] cryptText) {

            string plainText = null;

            /* Create DES object from the Framework */

            using(System.Security.Cryptography.DESCryptoServiceProvider des =
                new System.Security.Cryptography.DESCryptoServiceProvider()) {

                /* Set up the encryption objects */

                des.Key = System.Text.Encoding.UTF8.GetBytes(key);
                des.IV = System.Text.Encoding.UTF8.GetBytes(iv);

                System.Security.Cryptography.ICryptoTransform decryptor =
                    des.CreateDecryptor(des.Key, des.IV);

                using(System.IO.MemoryStream ms = new System.IO.MemoryStream(cryptText)) {

                    using(System.Security.Cryptography.CryptoStream cs = new
                        System.Security.Cryptography.CryptoStream(ms, decryptor,
                        System.Security.Cryptography.CryptoStreamMode.Read)) {

                        using(System.IO.StreamReader reader = new
                            System.IO.StreamReader(cs, System.Text.Encoding.UTF8)) {

                            plainText = reader.ReadToEnd();
                        }
                    }
                }
            }

            return plainText;
        }
    }

    public class Encrypter : IEncrypter {

        private string key;
        private string iv;

        public Encrypter() {
            key = System.Text.Encoding.ASCII.GetString(
                new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });

            iv = System.Text.Encoding.ASCII.GetString(
                new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 });
        }

        /* Criptografa utilizando o DES */
        public byte[] Encrypt(string plainText) {

            /* Cria o objeto DES do framework */

            using(System.Security.Cryptography.DESCryptoServiceProvider des =
                new System.Security.Cryptography.DESCryptoServiceProvider()) {

                /* Configura o objeto de criptografia */

                des.Key = System.Text.Encoding.UTF8.GetBytes(key);
                des.IV = System.Text.Encoding.UTF8.GetBytes(iv);

                System.Security.Cryptography.ICryptoTransform encryptor =
                    des.CreateEncryptor(des.Key, des.IV);

                using(System.IO.MemoryStream ms = new System.IO.MemoryStream()) {

                    using(System.Security.Cryptography.CryptoStream cs = new
                        System.Security.Cryptography.CryptoStream(ms, encryptor,
                        System.Security.Cryptography.CryptoStreamMode.Write)) {

                        /* Write the message into the buffer */

                        using(System.IO.StreamWriter writer = new
                            System.IO.StreamWriter(cs, System.Text.Encoding.UTF8)) {

                            writer.Write(plainText);
                        }


                        return ms.ToArray();
                    }
                }
            }
        }
    }
}
namespace MideTec.Cryptography {
    /// <summary>
    /// Cryptography using the Cryptic Serivce Provider to decrypt a text
    /// </summary>
    public interface IDecrypter {

        /// <param name="cryptText">need the text to decrypt </param> 
        /// <returns>a string with the text decrypted</returns> 
        string Decrypt(byte[] cryptText);
    }
    /// <summary>
    /// Cryptography using the Cryptic Serivce Provider to encrypt a plain text.
    /// </summary>
    public interface IEncrypter {

        /// <summary>Encrypt the given string using the DES Algorithm.</summary> 
        /// <param name="plainText">The text to be encrypted</param> 
        byte[] Encrypt(string plainText);
    }
}
