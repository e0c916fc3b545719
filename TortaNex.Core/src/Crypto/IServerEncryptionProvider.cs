using System.Collections.Generic;
using TortaNex.Core.Models;

namespace TortaNex.Core.Crypto
{
    /// <summary>
    /// Provides encryption functionality for the server side.
    /// </summary>
    public interface IServerEncryptionProvider
    {
        /// <summary>
        /// Used to validate an authentication message.
        /// </summary>
        /// <param name="authenticationMessage">The <see cref="AuthenticationMessage"/> to check.</param>
        /// <returns>True if the authentication message is valid, False otherwise.</returns>
        bool Authenticate(AuthenticationMessage authenticationMessage);

        /// <summary>
        /// Authenticates using the given secret key.
        /// </summary>
        /// <param name="secretKey">The secret key, encrypted.</param>
        /// <param name="useGuid">Whether we are using a Guid key or not.</param>
        /// <returns>Whether the provided key is valid.</returns>
        bool AuthenticateSecretKey(string secretKey, bool useGuid);

        /// <summary>
        /// Hashes an input string using the given key.
        /// </summary>
        /// <param name="input">The input text.</param>
        /// <param name="key">The hashing key.</param>
        /// <returns>The hashed input string.</returns>
        string HashMessage(string input, string key, bool def = false);

        /// <summary>
        /// Swaps the characters of the given input to a preset list.
        /// </summary>
        /// <param name="input">The input string.</param>
        /// <param name="key">The key.</param>
        /// <returns>The swapped input string.</returns>
        string PlainMessage(string input, string key);

        /// <summary>
        /// Encrypts the given list of values using a symmetric algorithm.
        /// </summary>
        /// <param name="input">The input dictionary.</param>
        /// <param name="key">The key to use.</param>
        Dictionary<string,string> EncryptValues(Dictionary<string,string> input, string key);
        /// <summary>
        /// Unlike HashMessage and EncryptValues, this takes no key, so any key material is internal
        /// to the implementation.
        /// </summary>
        string HashLicense(string input, bool encrypt);
    }
}
