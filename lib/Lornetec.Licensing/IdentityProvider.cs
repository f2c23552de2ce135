using System;
using System.Security.Cryptography;
using System.Text;
using Lornetec.Utilities.Core;

namespace Lornetec.Licensing
{
    public class IdentityProvider : IIdentityProvider
    {
        /// <summary>
        /// The SHA-256 of this machine's name, the user's name and the product id, as hex.
        /// </summary>
        public string GetIdentifiers(string productId)
        {
            using (var sha = SHA256.Create())
            {
                var text = Environment.MachineName + "|" + Environment.UserName + "|" + productId;
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }
    }
}
