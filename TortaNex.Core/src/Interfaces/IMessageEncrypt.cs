namespace TortaNex.Core.Interfaces
{
    /// <summary>
    /// Provides encryption and decryption functionality for communication between Ions.
    /// </summary>
    public interface IMessageEncrypt
    {
        /// <summary>
        /// Decrypts an input message and returns the decrypted output.
        /// </summary>
        /// <param name="inputText">The input string to decrypt.</param>
        /// <returns>The decrypted string.</returns>
        string DecryptMessage(string inputText);

        /// <summary>
        /// Encrypts an input message and returns the encrypted output.
        /// </summary>
        /// <param name="inputText">The input string to encrypt.</param>
        /// <returns>The encrypted string.</returns>
        string EncryptMessage(string inputText);
    }
}
