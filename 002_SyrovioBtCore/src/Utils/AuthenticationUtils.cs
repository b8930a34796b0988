using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.SecureAuthentication;

namespace Syrovio.Bt.Core.Utils
{
    /// <summary>
    /// The app's side of the controller's challenge/response authentication: the controller sends its nonce
    /// (scNonce), the app answers with its own nonce (cNonce) and the SHA-1 hash of user type, both nonces and password.
    /// </summary>
    public static class AuthenticationUtils
    {
        /// <summary>
        /// The password a controller accepts while no password is set (the one the network pairing also uses).
        /// </summary>
        public static readonly byte[] DefaultPassword = Encoding.UTF8.GetBytes("1234");

        /// <summary>
        /// A random 64-bit nonce.
        /// </summary>
        public static ulong GetRandomBytes()
        {
            return BitConverter.ToUInt64(RandomNumberGenerator.GetBytes(sizeof(ulong)), 0);
        }

        public static byte[] GetHash(UserType userType, ulong cNonce, ulong scNonce, string password)
        {
            return GetHash(userType, cNonce, scNonce, password.StringToBytes());
        }

        public static byte[] GetHash(UserType userType, ulong cNonce, ulong scNonce, byte[] password)
        {
            var input = new[] { (byte)userType }
                .Concat(BitConverter.GetBytes(cNonce))
                .Concat(BitConverter.GetBytes(scNonce))
                .Concat(password ?? new byte[0])
                .ToArray();

            using (var sha1 = SHA1.Create())
            {
                return sha1.ComputeHash(input);
            }
        }
    }
}
