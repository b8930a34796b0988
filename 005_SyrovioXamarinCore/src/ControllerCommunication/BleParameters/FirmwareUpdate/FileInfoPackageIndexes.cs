namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.FirmwareUpdate
{
	public enum FileInfoPackageIndexes
	{
		FileSize = 0, // 4 Bytes
		FileCRC16 = 4, // 2 Bytes
		FirmwareVersionMajor = 6, // 1 Byte
		FirmwareVersionMinor = 7, // 1 Byte
		FirmwareVersionBuild = 8, // 2 Bytes
		Flags = 10, // 1 Byte
		WrittenPages = 11, // 1 Byte
		DeviceID = 12// 1Byte
	}
}
