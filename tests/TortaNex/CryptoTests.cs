/*
 * Round-trips AesCryptoUtility on a string and on a file. Decrypt returns Base64 of the plain
 * text's UTF-8 bytes, not the text itself, and it throws ArgumentNullException for an empty
 * cipher. EncryptFile writes name_encrypted beside its input and returns the key. DecryptFile then
 * writes name_encrypted_decrypted, all inside a temporary folder.
 */
using System;
using System.IO;
using System.Text;
using TortaNex.Core.Crypto;
using Xunit;

namespace LineView.Tests.TortaNex
{
    public class CryptoTests
    {
        [Fact]
        public void StringRoundTripGivesBase64OfThePlainText()
        {
            var (cipher, key, iv) = AesCryptoUtility.Encrypt("shot data");

            Assert.NotEqual("shot data", cipher);
            Assert.Equal("shot data", Encoding.UTF8.GetString(Convert.FromBase64String(AesCryptoUtility.Decrypt(cipher, key, iv))));
            Assert.Throws<ArgumentNullException>(() => AesCryptoUtility.Decrypt("", key, iv));
        }

        [Fact]
        public void FileRoundTripWritesEncryptedThenDecryptedFile()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var plain = Path.Combine(dir, "shot.json");
                File.WriteAllText(plain, "{\"speed\":100}");

                var key = AesCryptoUtility.EncryptFile(plain);
                var encrypted = Path.Combine(dir, "shot_encrypted.json");
                Assert.NotEqual(File.ReadAllBytes(plain), File.ReadAllBytes(encrypted));

                AesCryptoUtility.DecryptFile(encrypted, key);
                Assert.Equal("{\"speed\":100}", File.ReadAllText(Path.Combine(dir, "shot_encrypted_decrypted.json")));
            }
            finally
            {
                // This runs in finally, so the temporary folder and all three files are removed
                // even when an assertion fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
