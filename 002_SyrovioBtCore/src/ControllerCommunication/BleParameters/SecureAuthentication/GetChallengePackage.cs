using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.SecureAuthentication
{
    /// <summary>
    /// Asks the controller for a challenge: sent with the user type and the session token the app holds (0 for none);
    /// answered with the <see cref="AnswerType"/> and, while a password is awaited, the controller's nonce
    /// (once authenticated, the session token).
    /// </summary>
    public class GetChallengePackage : PcsParameter<byte[]>
    {
        public const int PackageSize = 9;

        public GetChallengePackage(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.SecureAuthentication, (byte)SecureAuthenticationPropertyIds.GetChallenge, PropertyType.Medium, nameof(GetChallengePackage), StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {
        }

        public UserType UserType
        {
            get { return (UserType)Data[(int)GetChallengePackageIndexes.UserType]; }
            set { Data[(int)GetChallengePackageIndexes.UserType] = (byte)value; }
        }

        public AnswerType Answer => (AnswerType)Data[(int)GetChallengePackageIndexes.Answer];

        public ulong Token
        {
            get { return BitConverter.ToUInt64(Data, (int)GetChallengePackageIndexes.Token); }
            set { Array.Copy(BitConverter.GetBytes(value), 0, Data, (int)GetChallengePackageIndexes.Token, sizeof(ulong)); }
        }

        public ulong ScNonce => BitConverter.ToUInt64(Data, (int)GetChallengePackageIndexes.Nonce);
    }
}
