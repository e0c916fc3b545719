/*
 * File helpers for the AES utility: they write raw or Base64-encoded bytes, split an IV-prefixed
 * cipher file, and derive sibling output file names.
 */
using System;
using System.IO;
using System.Linq;

namespace TortaNex.Core.Crypto
{
    public static class EncryptionUtilityHelpers
    {
        public static void WriteToFile(string path, byte[] contents, bool overwrite = false)
        {
            // Create makes or truncates the file. Append creates a missing file or adds to its
            // end, which is how EncryptFile places the cipher text after the IV.
            using var outputStream = new FileStream(path, overwrite ? FileMode.Create : FileMode.Append);
            outputStream.Write(contents, 0, contents.Length);
        }

        public static void WriteToFile(string filename, string contents, bool overwrite = false)
        {
            // contents must be Base64; only the decoded bytes land in the file.
            WriteToFile(filename, Convert.FromBase64String(contents), overwrite);
        }

        public static (string CipherText, string IV) ReadCipherFile(string filename)
        {
            // For example, a 48-byte file gives a 16-byte IV and 32 cipher bytes. A file shorter
            // than BLOCKSIZE yields a short IV and no cipher bytes, so Decrypt then rejects the
            // empty cipher text.
            var allBytes = File.ReadAllBytes(filename);
            
            // first BLOCKSIZE bytes are the IV
            var ivBytes = allBytes.Take(AesCryptoUtility.BLOCKSIZE).ToArray();
            // Skip the IV bytes and take the rest
            var plainTextBytes = allBytes.Skip(AesCryptoUtility.BLOCKSIZE).Take(allBytes.Length - AesCryptoUtility.BLOCKSIZE).ToArray();
            
            
            return (Convert.ToBase64String(plainTextBytes), Convert.ToBase64String(ivBytes));
        }
        
        public static string AppendToFilename(string fileName, string append)
        {
            // GetDirectoryName returns null for a root path, so the root itself is used instead.
            var directory = Path.GetDirectoryName(fileName) ?? Path.GetPathRoot(fileName);
            // For example, "logs/shot.json" with "_encrypted" becomes "logs/shot_encrypted.json".
            var tfilename = Path.GetFileNameWithoutExtension(fileName) + append + Path.GetExtension(fileName);

            return Path.Combine(directory, tfilename);
        }
    }
}
