using System;

namespace TortaNex.Core.Crypto
{
    /// <summary>
    /// Provides encryption and decryption functionality on the client side.
    /// </summary>
    public interface IClientEncryptionProvider : IDisposable
    {
        /// <summary>
        /// Takes an input string and encrypts it.
        /// </summary>
        /// <param name="message">The input string.</param>
        /// <returns>The encrypted output string.</returns>
        string EncryptMessage(string message);

        /// <summary>
        /// Takes an input string and decrypts it.
        /// </summary>
        /// <param name="message">The input string.</param>
        /// <returns>The decrypted output string.</returns>
        string DecryptMessage(string message);
    }
}
