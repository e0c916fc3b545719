/*
 * Encrypts and decrypts UTF-8 text with AES and passes keys, IVs and cipher text around as Base64
 * strings, then wraps this in file helpers. EncryptFile writes the IV bytes first and appends the
 * cipher bytes after them, so the output file is the IV followed by the cipher text. DecryptFile
 * depends on EncryptionUtilityHelpers.ReadCipherFile to split that layout back apart at BLOCKSIZE.
 * The key is never written to the file: EncryptFile returns it, and the caller must keep it to
 * call DecryptFile later.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TortaNex.Core.Crypto
{
    public static class AesCryptoUtility
    {
        /// <summary>
        /// The AES block length in bytes, which is also the IV length; ReadCipherFile uses it to
        /// find where the IV ends in a file.
        /// </summary>
        public const int BLOCKSIZE = 16;

        /// <summary>
        /// With no key, Aes.Create supplies a random one. The IV is freshly generated on every call
        /// either way, so encrypting the same text twice with one key gives different cipher text.
        /// </summary>
        public static (string CipherText, string Key, string IV) Encrypt(string text, string key = null)
        {
            using var aesAlg = Aes.Create();
            if (!string.IsNullOrEmpty(key))
            {
                // The decoded key must be a valid AES key length (16, 24 or 32 bytes), or
                // assigning it throws.
                aesAlg.Key = Convert.FromBase64String(key);
            }

            using var enc = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
            using var ms = new MemoryStream();
            // The writer and crypto stream must be disposed before ms.ToArray runs, because
            // disposal flushes the writer and writes the final padded block. ToArray still works
            // on the closed MemoryStream.
            using (var cs = new CryptoStream(ms, enc, CryptoStreamMode.Write))
            {
                using var sw = new StreamWriter(cs, Encoding.UTF8);
                sw.Write(text);
            }

            return (Convert.ToBase64String(ms.ToArray()), Convert.ToBase64String(aesAlg.Key), Convert.ToBase64String(aesAlg.IV));
        }

        public static string Decrypt(string cipherText, string key, string iv)
        {
            // Empty input throws ArgumentNullException just as null does. Malformed Base64 fails
            // later, in Convert.FromBase64String, with a FormatException.
            if (string.IsNullOrEmpty(cipherText))
            {
                throw new ArgumentNullException("cipherText");
            }
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }
            if (string.IsNullOrEmpty(iv))
            {
                throw new ArgumentNullException("iv");
            }

            using var aesAlg = Aes.Create();
            aesAlg.Key = Convert.FromBase64String(key);
            aesAlg.IV = Convert.FromBase64String(iv);

            var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

            using var ms = new MemoryStream(Convert.FromBase64String(cipherText));
            using var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
            using var sr = new StreamReader(cs, Encoding.UTF8);
            var decryptedString = sr.ReadToEnd();
            // Returns the plaintext as Base64 of its UTF-8 bytes, not as readable text. This suits
            // the string overload of WriteToFile, which Base64-decodes its input before writing.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(decryptedString));
        }

        public static string EncryptFile(string filepath, string outputPath = null, string key = null)
        {
            var (cipherText, key1, iv1) = Encrypt(File.ReadAllText(filepath), key);
            
            // write the cipher text back out to the file

            var outputFile = outputPath ?? EncryptionUtilityHelpers.AppendToFilename(filepath, "_encrypted");
            // Passing true creates or truncates the file for the IV, so the cipher text appended
            // next always follows a fresh 16-byte header.
            EncryptionUtilityHelpers.WriteToFile(outputFile, iv1, true);
            EncryptionUtilityHelpers.WriteToFile(outputFile, cipherText, false);
            // Only the Base64 key is returned; without it the written file cannot be decrypted.
            return key1;
        }

        public static void DecryptFile(string filepath, string key, string outputPath = null)
        {
            var (cipherText, iv) = EncryptionUtilityHelpers.ReadCipherFile(filepath);

            var plainText = Decrypt(cipherText, key, iv);

            var outputFile = outputPath ?? EncryptionUtilityHelpers.AppendToFilename(filepath, "_decrypted");
            EncryptionUtilityHelpers.WriteToFile(outputFile, plainText, true);
        }
    }
}
