/*
 * Lays the fields of the challenge-response request over one buffer whose size ends exactly where
 * the hash ends. The hash is therefore the last field, and its length fixes the package size.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.SecureAuthentication
{
    /// <summary>
    /// Answers the controller's challenge: sent with the user type, the app's nonce and the hash of both nonces and the
    /// password; answered with the session token (0 when the controller refused the answer).
    /// </summary>
    public class SendChallengeResponsePackage : PcsParameter<byte[]>
    {
        public const int PackageSize = (int)SendChallengeResponsePackageIndexes.Hash + Constants.Cryptography.Sha1ResultByteSize;

        public SendChallengeResponsePackage(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.SecureAuthentication, (byte)SecureAuthenticationPropertyIds.SendResponse, PropertyType.Long, nameof(SendChallengeResponsePackage), StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {
        }

        public UserType UserType
        {
            get { return (UserType)Data[(int)SendChallengeResponsePackageIndexes.UserType]; }
            set { Data[(int)SendChallengeResponsePackageIndexes.UserType] = (byte)value; }
        }

        public ulong CrNonce
        {
            get { return BitConverter.ToUInt64(Data, (int)SendChallengeResponsePackageIndexes.Nonce); }
            // Both nonce accessors go through BitConverter, so the bytes are in the platform's
            // byte order.
            set { Array.Copy(BitConverter.GetBytes(value), 0, Data, (int)SendChallengeResponsePackageIndexes.Nonce, sizeof(ulong)); }
        }

        public byte[] HashBytes
        {
            // The getter returns the hash bytes as a separate array taken through SubArray from
            // the hash index.
            get { return Data.SubArray((int)SendChallengeResponsePackageIndexes.Hash, Constants.Cryptography.Sha1ResultByteSize); }
            // Copies at most the hash size. A shorter array overwrites only its own length and
            // leaves the rest of the hash bytes as they were; a longer array is cut off.
            set { Array.Copy(value, 0, Data, (int)SendChallengeResponsePackageIndexes.Hash, Math.Min(value.Length, Constants.Cryptography.Sha1ResultByteSize)); }
        }

        public ulong Token => Data.Length >= sizeof(ulong) ? BitConverter.ToUInt64(Data, (int)SendChallengeResponsePackageIndexes.Token) : 0;
    }
}
