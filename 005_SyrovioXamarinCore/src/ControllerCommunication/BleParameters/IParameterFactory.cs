/*
 * Contract that builds the parameter objects exchanged with a controller over BLE. Two generic
 * CreateParameter overloads turn any property id enum member into a typed PcsParameter, with or
 * without an initial value. The dedicated methods return structured parameters for errors, clock
 * time, firmware transfer, passwords, versions, configuration pages, network and peripheral data,
 * and scenes.
 */
using System;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.FirmwareUpdate;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Scenes;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	/// <summary>
	/// Factory for creating the different BLE parameters.
	/// </summary>
	public interface IParameterFactory
	{
		/// <summary>
		/// The id is typed as System.Enum, so a member of any property id enum, such as
		/// LiveDataPropertyIds or ControllerInfoPropertyIds, can be passed.
		/// </summary>
		PcsParameter<T> CreateParameter<T>(Enum propertyId);
		PcsParameter<T> CreateParameter<T>(Enum propertyId, T value);
		ControllerErrors CreateControllerErrorsParameter();
		RtcTime CreateRtcTimeParameter();
		StatusPackage CreateStatusPackageParameter();
        /// <summary>
        /// Besides the bytes to send, this takes a handler of the same type as
        /// IPcsParameterHandler's LongCharacteristicPackageSent event.
        /// </summary>
        FileDataPackage CreateFileDataPackageParameter(byte[] data, EventHandler<PackageTransmissionEventArgs> longCharacteristicPackageSentCallback);
        FileInfoPackage CreateFileInfoPackageParameter();
		UserPasswordParameter CreateUserPasswordParameter();
		AdminPasswordParameter CreateAdminPasswordParameter();
		VersionParameter CreateVersionParameter(ControllerInfoPropertyIds propertyId);
		ConfigurationByteParametersPage CreateConfigurationByteParametersPage();
		Configuration2ByteParametersPage CreateConfiguration2ByteParametersPage();
		ConfigurationExtendedParametersPage CreateConfigurationExtendedParametersPage();
		/// <summary>
		/// The zIndex and gIndex arguments here and below are bytes, so each is limited to 0 to
		/// 255.
		/// </summary>
		ControllerSynch CreateControllerSynchParameter(byte zIndex);
		ControllerDescription CreateControllerDescriptionParameter(byte zIndex);
		ControllerName CreateControllerNameParameter(byte zIndex);
		NetworkData CreateNetworkDataParameter();
		ControllersList CreateControllersListParameter(byte zIndex);
		PeripheralName CreatePeripheralNameParameter(byte zIndex, byte gIndex);
		PeripheralInfo CreatePeripheralInfoParameter(byte zIndex, byte gIndex);
        PeripheralData CreatePeripheralDataParameter(byte zIndex, byte gIndex);
        PeripheralModelId CreatePeripheralModelIdParameter(byte zIndex, byte gIndex);
		GroupData CreateGroupDataParameter(byte zIndex);
		RemoveNode CreateRemoveNodeParameter(byte zIndex, byte gIndex);
		CreateNetwork CreateCreateNetworkParameter();
		JoiningState CreateJoiningState();
        /// <summary>
        /// panid is a ushort and channelId a byte, which bounds them to 0 to 65535 and 0 to 255.
        /// </summary>
        JoinNetwork CreateJoinNetwork(ushort panid, byte channelId);
        ScenesDataPage CreateControllerScenesPageDataParameter(byte index);
		ScenesMetadataParameter CreateScenesMetadataParameter();
		LiveDataPageParameter CreateLiveDataPage();
	}
}
