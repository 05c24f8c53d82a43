/*
 * Keeps a counter in an encrypted file and hands out the next value: each call reads the stored
 * number, adds one, writes it back and returns it.
 */
using MideTec.Cryptography;
using MideTec.Cryptography.DES;
using System.IO;

namespace MideTec.DataRepository
{
    internal class Sequence
    {
        string _filePath;
        IEncrypter _encrypter;
        IDecrypter _decrypter;

        object _idLocker = new object();

        public Sequence(string filepath)
        {
            _filePath = filepath;

            _encrypter = new Encrypter();
            _decrypter = new Decrypter();
        }

        public int GetNextValue()
        {
            int id = 0;

            lock (_idLocker)
            {
                // A missing file, empty text or text that TryParse rejects all leave id at 0, so
                // the first value returned is 1; a stored 41 gives 42 and writes 42 back.
                if (File.Exists(_filePath))
                {
                    using (FileStream fs = File.OpenRead(_filePath))
                    {
                        byte[] data = new byte[fs.Length];
                        fs.Read(data, 0, data.Length);
                        string decryptedValue = _decrypter.Decrypt(data);

                        if (!string.IsNullOrEmpty(decryptedValue))
                        {
                            int.TryParse(decryptedValue, out id);
                        }
                    }
                }

                id++;
                var encryptData = _encrypter.Encrypt(id.ToString());
                File.WriteAllBytes(_filePath, encryptData);
            }

            return id;
        }
    }
}
