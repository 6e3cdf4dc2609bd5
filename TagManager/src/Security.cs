using System;
using System.Text;
using System.Security.Cryptography;

namespace TagManager
{
    class Security
    {
        /// <summary>
        /// Encrypt input message.
        /// </summary>
        /// <param name="message">Input message.</param>
        /// <returns>Cyphertext</returns>
        public static string Encrypt(string message)
        {
            string cyphertext = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(message), null, DataProtectionScope.LocalMachine));

            return cyphertext;
        }

        /// <summary>
        /// Decryption of input cyphertext.
        /// </summary>
        /// <param name="cyphertext">Input cyphertext</param>
        /// <returns>Message</returns>
        public static string Decrypt(string cyphertext)
        {
            string message = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(cyphertext), null, DataProtectionScope.LocalMachine));

            return message;
        }
    }
}
