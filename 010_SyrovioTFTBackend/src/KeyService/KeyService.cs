/*
 * Manages master and service passwords for NFC-programmed devices. It either writes them into a
 * shared IMasterAndServiceKeyData object or sets them on named properties in a device-family
 * property list. For each NFC tag type and the PWM-config flag, KeyService decides whether a
 * password is stored plain, encrypted with Pin.EncryptMsk, or paired with a confirmation byte from
 * ConfirmOemPwd or GetConfirmationByteOf. To validate, it encrypts the candidate with Pin and
 * compares it with the stored encrypted master or service value. Pin holds a nibble-swap transform
 * for OEM keys and a CRC-32 based one for master and service keys; reversing the CRC one needs
 * lookup tables that DecryptMsk builds on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.KeyService
{
	/// <summary>
	/// KeyService keeps no state of its own: every check and update reads or writes the injected
	/// key data, so results follow that object's current fields.
	/// </summary>
	public class KeyService : IKeyService
	{
		private readonly IMasterAndServiceKeyData _masterAndServiceKeyData;

		public KeyService(IMasterAndServiceKeyData masterAndServiceKeyData)
		{
			_masterAndServiceKeyData = masterAndServiceKeyData;
		}

		/// <summary>
		/// True whenever the stored master password is nonzero; the service password plays no part
		/// here.
		/// </summary>
		public bool IsDevicePasswordProtected => HasPassword();

		public bool ValidateMasterPassword(uint masterPassword)
		{
			// Encrypts the candidate with EncryptMsk and compares it with the stored encrypted
			// master password, cast to uint first.
			return ValidatePassword(masterPassword, (uint) _masterAndServiceKeyData.EncryptedMasterPassword);
		}

		public bool ValidateOemKeyPassword(uint masterpassword)
		{
			// Same comparison as ValidateMasterPassword, but using the OEM-key transform. The
			// methods below use it for NFC1 tags.
			return ValidateOemKeyPassword(masterpassword, (uint) _masterAndServiceKeyData.EncryptedMasterPassword);
		}

		public bool ValidateServicePassword(uint servicePassword)
		{
			return ValidatePassword(servicePassword, (uint) _masterAndServiceKeyData.EncryptedServicePassword);
		}

		/// <summary>
		/// Inverts EncryptMsk through the CRC rewind in Pin and returns the recovered value as the
		/// four bytes BitConverter yields, not as a uint.
		/// </summary>
		public byte[] RetrieveMasterPassword(uint encryptedMasterPassword)
		{
			return Pin.DecryptMsk(encryptedMasterPassword);
		}

		public byte[] RetrieveServicePassword(uint encryptedServicePassword)
		{
			return Pin.DecryptMsk(encryptedServicePassword);
		}

		/// <summary>
		/// When newPassword already matches the stored encrypted master, it becomes the master
		/// password for any tag type, including NFC3. NFC1 then also gets it as the pending new
		/// password with its OEM confirmation; other tags get all-ones with 0xFF. When it does not
		/// match, NFC3 leaves the data untouched.
		/// </summary>
		public void ManageMasterPasswordForDeviceProgramming(uint oldPassword, uint newPassword,
			NfcTagType nfcTagType)
		{
			var decryptedPassword = newPassword;
			// NFC1 tags are checked with the OEM-key transform; all other tag types are checked
			// with EncryptMsk.
			var valid = nfcTagType == NfcTagType.NFC1
				? ValidateOemKeyPassword(decryptedPassword, (uint) _masterAndServiceKeyData.EncryptedMasterPassword)
				: ValidatePassword(decryptedPassword, (uint) _masterAndServiceKeyData.EncryptedMasterPassword);
			if (valid)
			{
				// Only NFC2 with PWM config stores the encrypted form, and zero stays zero so
				// HasPassword still reports no password.
				_masterAndServiceKeyData.MasterPassword =
					nfcTagType == NfcTagType.NFC2 && _masterAndServiceKeyData.IsPwmConfig == 1 && decryptedPassword != 0x00
						? Pin.EncryptMsk(decryptedPassword)
						: decryptedPassword;
				if (nfcTagType == NfcTagType.NFC1)
				{
					_masterAndServiceKeyData.NewMasterPassword = decryptedPassword;
					_masterAndServiceKeyData.NewMasterPasswordConfirmation = ConfirmOemPwd(decryptedPassword);
				}
				else
				{
					_masterAndServiceKeyData.NewMasterPassword = 0xFFFFFFFF;
					_masterAndServiceKeyData.NewMasterPasswordConfirmation = 0xFF;
				}

				return;
			}

			// No match: oldPassword stays as the current master password and newPassword goes into
			// the pending-change fields, except for NFC2 with PWM config.
			switch (nfcTagType)
			{
				case NfcTagType.NFC1:
					_masterAndServiceKeyData.MasterPassword = oldPassword;
					_masterAndServiceKeyData.NewMasterPassword = decryptedPassword;
					_masterAndServiceKeyData.NewMasterPasswordConfirmation = ConfirmOemPwd(newPassword);
					break;
				case NfcTagType.NFC2:
					if (_masterAndServiceKeyData.IsPwmConfig == 1)
					{
						// With PWM config the new password replaces the master directly, encrypted
						// unless it is zero. No pending value or confirmation is written.
						_masterAndServiceKeyData.MasterPassword = newPassword == 0x00 ? 0x00 : Pin.EncryptMsk(newPassword);
					}
					else
					{
						_masterAndServiceKeyData.MasterPassword = oldPassword;
						_masterAndServiceKeyData.NewMasterPassword = decryptedPassword;
						// NFC2 without PWM config uses the halved byte sum as confirmation instead
						// of the OEM confirmation.
						_masterAndServiceKeyData.NewMasterPasswordConfirmation = GetConfirmationByteOf(newPassword);
					}

					break;
				case NfcTagType.NFC3:
					break;
			}
		}

		/// <summary>
		/// Mirrors ManageMasterPasswordForDeviceProgramming but writes into the property list by
		/// property name. First throws InvalidOperationException when a needed name is absent, so
		/// the list must hold every name used for the given tag type and match result.
		/// </summary>
		public void ManageMasterPasswordForDeviceFamilyProgramming(uint oldPassword, uint newPassword,
			List<EcgProperty> properties,
			NfcTagType nfcTagType)
		{
			var decryptedPassword = newPassword;
			var valid = nfcTagType == NfcTagType.NFC1
				? ValidateOemKeyPassword(decryptedPassword, (uint) _masterAndServiceKeyData.EncryptedMasterPassword)
				: ValidatePassword(decryptedPassword, (uint) _masterAndServiceKeyData.EncryptedMasterPassword);
			if (valid)
			{
				switch (nfcTagType)
				{
					case NfcTagType.NFC1:
						// A matching password is written as both the current and the new password,
						// together with its OEM confirmation.
						properties.First(p => p.PropertyName == "Pwd1-1:Password").Value.ProgrammingValue =
							decryptedPassword;
						properties.First(p => p.PropertyName == "Pwd1-1:NewPassword").Value.ProgrammingValue =
							decryptedPassword;
						properties.First(p => p.PropertyName == "Pwd1-1:PwdConfirm").Value.ProgrammingValue =
							Convert.ToUInt64(ConfirmOemPwd(decryptedPassword));
						break;
					case NfcTagType.NFC2:
						if (_masterAndServiceKeyData.IsPwmConfig == 1)
						{
							properties.First(p => p.PropertyName == "PwmConfig-0:MasterPwd").Value.ProgrammingValue =
								decryptedPassword == 0x00 ? 0x00 : Pin.EncryptMsk(decryptedPassword);
						}
						else
						{
							properties.First(p => p.PropertyName == "MSK-0:MasterPwd").Value.ProgrammingValue =
								decryptedPassword;
							properties.First(p => p.PropertyName == "MSK-0:NewMasterPwd").Value.ProgrammingValue =
								(ulong) 0xFFFFFFFF;
							properties.First(p => p.PropertyName == "MSK-0:MasterPwdConfirm").Value.ProgrammingValue =
								(ulong) 0xFF;
						}

						break;
					case NfcTagType.NFC3:
						break;
				}
			}
			else
			{
				switch (nfcTagType)
				{
					case NfcTagType.NFC1:
						// On mismatch, oldPassword goes into the current-password property, and
						// newPassword goes into the new-password property with its confirmation.
						properties.First(p => p.PropertyName == "Pwd1-1:Password").Value.ProgrammingValue =
							(ulong) oldPassword;
						properties.First(p => p.PropertyName == "Pwd1-1:NewPassword").Value.ProgrammingValue =
							decryptedPassword;
						properties.First(p => p.PropertyName == "Pwd1-1:PwdConfirm").Value.ProgrammingValue =
							Convert.ToUInt64(ConfirmOemPwd(newPassword));
						break;
					case NfcTagType.NFC2:
						if (_masterAndServiceKeyData.IsPwmConfig == 1)
						{
							properties.First(p => p.PropertyName == "PwmConfig-0:MasterPwd").Value.ProgrammingValue =
								newPassword == 0x00 ? 0x00 : Pin.EncryptMsk(newPassword);
						}
						else
						{
							properties.First(p => p.PropertyName == "MSK-0:MasterPwd").Value.ProgrammingValue =
								(ulong) oldPassword;
							properties.First(p => p.PropertyName == "MSK-0:NewMasterPwd").Value.ProgrammingValue =
								decryptedPassword;
							properties.First(p => p.PropertyName == "MSK-0:MasterPwdConfirm").Value.ProgrammingValue =
								Convert.ToUInt64(GetConfirmationByteOf(newPassword));
						}

						break;
					case NfcTagType.NFC3:
						break;
				}
			}
		}

		/// <summary>
		/// Service passwords are not validated. NFC1 stores the value with an OEM confirmation.
		/// NFC2 with PWM config encrypts it unless it is zero, and NFC2 without it adds the halved
		/// byte sum. NFC3 changes nothing.
		/// </summary>
		public void ManageServicePasswordForDeviceProgramming(uint newPassword, NfcTagType nfcTagType)
		{
			switch (nfcTagType)
			{
				case NfcTagType.NFC1:
					_masterAndServiceKeyData.ServicePassword = newPassword;
					_masterAndServiceKeyData.NewServicePassword = newPassword;
					_masterAndServiceKeyData.ServicePasswordConfirmation = ConfirmOemPwd(newPassword);
					break;
				case NfcTagType.NFC2:

					if (_masterAndServiceKeyData.IsPwmConfig == 1)
					{
						_masterAndServiceKeyData.ServicePassword = newPassword == 0x00 ? 0x00 : Pin.EncryptMsk(newPassword);
					}
					else
					{
						_masterAndServiceKeyData.ServicePassword = newPassword;
						_masterAndServiceKeyData.ServicePasswordConfirmation = GetConfirmationByteOf(newPassword);
					}

					break;
				case NfcTagType.NFC3:
					break;
			}
		}

		/// <summary>
		/// Property-list counterpart of ManageServicePasswordForDeviceProgramming. The NFC1
		/// confirmation property is named Pwd2-1:PwdConfirmation, not PwdConfirm as on the master
		/// side.
		/// </summary>
		public void ManageServicePasswordForDeviceFamilyProgramming(uint newPassword,
			List<EcgProperty> properties, NfcTagType nfcTagType)
		{
			switch (nfcTagType)
			{
				case NfcTagType.NFC1:
					properties.First(p => p.PropertyName == "Pwd2-1:Password").Value.ProgrammingValue =
						newPassword;
					properties.First(p => p.PropertyName == "Pwd2-1:NewPassword").Value.ProgrammingValue =
						newPassword;
					properties.First(p => p.PropertyName == "Pwd2-1:PwdConfirmation").Value.ProgrammingValue =
						Convert.ToUInt64(ConfirmOemPwd(newPassword));
					break;
				case NfcTagType.NFC2:
					if (_masterAndServiceKeyData.IsPwmConfig == 1)
					{
						properties.First(p => p.PropertyName == "PwmConfig-0:ServicePwd").Value.ProgrammingValue =
							newPassword == 0x00 ? 0x00 : Pin.EncryptMsk(newPassword);
					}
					else
					{
						properties.First(p => p.PropertyName == "MSK-0:ServicePwd").Value.ProgrammingValue =
							newPassword;
						properties.First(p => p.PropertyName == "MSK-0:ServicePwdConfirm").Value.ProgrammingValue =
							Convert.ToUInt64(GetConfirmationByteOf(newPassword));
					}

					break;
				case NfcTagType.NFC3:
					break;
			}
		}

		/// <summary>
		/// Unlike the tag-specific methods, this writes 0xFF as the confirmation whatever the PWM
		/// flag is.
		/// </summary>
		public void SetServicePasswordForDeviceProgramming(uint servicePassword)
		{
			if (_masterAndServiceKeyData.IsPwmConfig == 1)
			{
				_masterAndServiceKeyData.ServicePassword =
					servicePassword == 0x00 ? 0x00 : Pin.EncryptMsk(servicePassword);
			}
			else
			{
				_masterAndServiceKeyData.ServicePassword = servicePassword;
			}

			_masterAndServiceKeyData.ServicePasswordConfirmation = 0xFF;
		}

		/// <summary>
		/// Adds the four bytes of the password and halves the sum with integer division, giving 0
		/// to 510. Example: 0x01020304 has bytes 4, 3, 2 and 1, which sum to 10, so the result is
		/// 5.
		/// </summary>
		public int GetConfirmationByteOf(uint password)
		{
			var sum = 0;
			var bytes = BitConverter.GetBytes((uint) password);
			foreach (var b in bytes)
			{
				sum += b;
			}

			sum /= 2;
			return sum;
		}

		/// <summary>
		/// Adds the two low bytes and keeps the low eight bits of the sum; the two upper bytes are
		/// ignored. Example: 1234 is 0x04D2, and 0xD2 + 0x04 = 0xD6, or 214; 0xFFFF gives 0x1FE,
		/// masked to 254.
		/// </summary>
		public int ConfirmOemPwd(uint newPassword)
		{
			var l = 0;
			if (newPassword < 0)
			{
				return l;
			}

			l = (int) newPassword & 0xFF;
			l += ((int) newPassword >> 8) & 0xFF;
			l &= 0xFF;
			return l;
		}

		private bool ValidatePassword(uint password, uint configuredPassword)
		{
			if (configuredPassword == Pin.EncryptMsk(password))
			{
				return true;
			}

			return false;
		}

		private bool ValidateOemKeyPassword(uint password, uint configuredPassword)
		{
			if (configuredPassword == Pin.EncryptOemKey(password))
			{
				return true;
			}

			return false;
		}

		private bool HasPassword()
		{
			if (_masterAndServiceKeyData.MasterPassword != 0)
			{
				return true;
			}

			return false;
		}

		public bool HasMasterPassword()
		{
			return HasPassword();
		}

		public bool HasServicePassword()
		{
			if (_masterAndServiceKeyData.ServicePassword != 0)
			{
				return true;
			}

			return false;
		}

		public bool IsPWMConfig()
		{
			if (_masterAndServiceKeyData.IsPwmConfig != 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Tests bit permissionIndex: set in the user mask means no lock; otherwise set in the
		/// service mask means a service lock; otherwise master. Example: index 2 with user mask 0
		/// and service mask 0b100 gives Service.
		/// </summary>
		public ProtectionLock GetProtectionLock(int permissionIndex)
		{
			var userPermission = _masterAndServiceKeyData.PermissionsUser & (1 << permissionIndex);
			if (userPermission > 0)
			{
				return ProtectionLock.None;
			}

			var servicePermission = _masterAndServiceKeyData.PermissionsService & (1 << permissionIndex);
			if (servicePermission > 0)
			{
				return ProtectionLock.Service;
			}

			return ProtectionLock.Master;
		}

		/// <summary>
		/// True only when MasterPassword is exactly 0xFFFFFFFF; any other value, zero included,
		/// gives false.
		/// </summary>
		public bool IsPWMCorrupted()
		{
			if (_masterAndServiceKeyData.MasterPassword == 0xFFFFFFFF)
			{
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// All members are static; the only mutable state is the two CRC tables that are built lazily.
	/// </summary>
	public static class Pin
	{

		/// <summary>
		/// TF-T table for CRC calculation on the device (and device simulations).
		/// </summary>
		private static IList<uint> _crcTable;

		/// <summary>
		/// TF-T table for reverse CRC calculation on the device (and device simulations).
		/// </summary>
		private static IList<uint> _crcReverseTable; 
		const uint CRCPOLY = 0xEDB88320;      // CRC polynomial (reversed)
		const uint INITXOR = 0xFFFFFFFF;      // Initial value of crc register
		const uint FINALXOR = 0x00000000;     // Final value to be XORed in


		/// <summary>
		/// Accepts 1 to 9999 and maps anything else to 0. It XORs with a fixed mask, then reverses
		/// the order of the four low nibbles. Example: 1 becomes 0xA5A4, then 0x4A5A.
		/// </summary>
		public static uint EncryptOemKey(uint plainKey)
		{
			if (plainKey == 0 || plainKey > 9999)
			{
				return 0x0;
			}

			uint tempResult = plainKey ^ 0xA5A5;
			uint result = (tempResult & 0xF) << 12;
			result |= (tempResult & 0xF0)  << 4;
			result |= (tempResult & 0xF00) >> 4;
			result |= (tempResult & 0xF000) >> 12;

			return result&0xFFFF;
		}

		/// <summary>
		/// Inverse of EncryptOemKey: it reverses the nibbles first, then XORs, so 0x4A5A gives
		/// 0xA5A4 and then 1. Bits above the low sixteen are dropped.
		/// </summary>
		public static uint DecryptOemKey(uint encryptedKey)
		{
			if (encryptedKey == 0x0)
			{
				return 0x0;
			}

			uint tempResult = (encryptedKey & 0xF) << 12;
			tempResult |= (encryptedKey & 0xF0) << 4;
			tempResult |= (encryptedKey & 0xF00) >> 4;
			tempResult |= (encryptedKey & 0xF000) >> 12;
			uint result = tempResult ^ 0xA5A5;

			return result&0xFFFF;
		}


		/// <summary>
		/// Chains three Crc32 steps starting from all ones: a fixed leading word, then the
		/// cleartext, then a fixed trailing word. DecryptMsk undoes these steps with fix_crc_pos,
		/// starting from the trailing word.
		/// </summary>
		public static uint EncryptMsk(uint cleartext)
		{
			return Crc32(Crc32(Crc32(INITXOR, 0xC7FC5F80), cleartext), 0x06230302);
		}
		public static byte[] DecryptMsk(uint encryptedMsk)
		{

			// Builds the tables on first use; fix_crc_pos reads the reverse table through
			// CrcReverseTable, so it must exist before those calls.
			if ( _crcTable == null) InitCrcTable();
			if ( _crcReverseTable == null) InitCrcReverseTable();
			// The rewind works on the bit-reversed form, so the input is reversed here and the
			// final value is reversed back below.
			var tcrcreg = SwapInt32(encryptedMsk);
			var result1 = BitConverter.GetBytes(tcrcreg);
			// Each call steps the state back over one four-byte word; the constants are
			// bit-reversed to match the reversed state.
			var result2 = fix_crc_pos(4, result1, 0, SwapInt32(0x06230302));
			var result3 = fix_crc_pos(4, result2, 0, SwapInt32(0x9CAA4835));
			var decryptedResult = BitConverter.GetBytes(SwapInt32(BitConverter.ToUInt32(result3, 0)));
			return decryptedResult;
		}

		/// <summary>
		/// Each read returns a fresh copy made by ToArray, or null before the table has been built.
		/// </summary>
		internal static uint[] CrcTable => _crcTable?.ToArray();


		internal static uint[] CrcReverseTable => _crcReverseTable?.ToArray();

		/// <summary>
		/// Feeds one word into the state four bits at a time, starting with the top nibble. Each of
		/// the eight rounds looks up the state's top nibble in StaticCrcTable and XORs that entry
		/// with the state shifted left by four.
		/// </summary>
		internal static uint Crc32(uint crcState, uint data) 
		{
		    uint dw = crcState ^ (uint) data;

		    dw = (uint) (StaticCrcTable[(dw >> 28) & 0x0F] ^ (dw << 4));
		    dw = (uint) (StaticCrcTable[(dw >> 28) & 0x0F] ^ (dw << 4));
		    dw = (uint) (StaticCrcTable[(dw >> 28) & 0x0F] ^ (dw << 4));
		    dw = (uint) (StaticCrcTable[(dw >> 28) & 0x0F] ^ (dw << 4));
		    dw = (uint) (StaticCrcTable[(dw >> 28) & 0x0F] ^ (dw << 4));
		    dw = (uint) (StaticCrcTable[(dw >> 28) & 0x0F] ^ (dw << 4));
		    dw = (uint) (StaticCrcTable[(dw >> 28) & 0x0F] ^ (dw << 4));
		    dw = (uint) (StaticCrcTable[(dw >> 28) & 0x0F] ^ (dw << 4));

		    return dw;
		}


		/// <summary>
		/// Reverses a byte's bit order by swapping adjacent bits, then bit pairs, then nibbles.
		/// 0x01 becomes 0x80, and 0x06 becomes 0x60.
		/// </summary>
		private static byte SwapByte(byte x)
		{
			x = (byte)(((0x55 & x) << 1) | ((0xAA & x) >> 1));
			x = (byte)(((0x33 & x) << 2) | ((0xCC & x) >> 2));
			x = (byte)(((0x0F & x) << 4) | ((0xF0 & x) >> 4));
			return x;
		}

		/// <summary>
		/// Reverses all 32 bits: bytes are taken in reverse order and each one is bit-reversed, so
		/// 1 becomes 0x80000000.
		/// </summary>
		private static uint SwapInt32(uint theValue)
		{
			var swappedBytes = new byte[4];
			var intToBytes = BitConverter.GetBytes(theValue);

			for (var i = 0; i < 4; i++)
			{
				swappedBytes[i] = SwapByte(intToBytes[3 - i]);
			}

			return BitConverter.ToUInt32(swappedBytes, 0);
		}


		/// <summary>
		/// For each index it shifts right eight times, XORing CRCPOLY whenever a set low bit falls
		/// out, which gives the byte-wise table for the reflected polynomial.
		/// </summary>
		private static void InitCrcTable()
		{
			if (_crcTable == null)
			{
				_crcTable = new List<uint>();
			}

			for (var i = 0u; i < 256; i++)
			{
				var reg = i;

				for (var j = 0u; j < 8; j++)
				{
					if ((reg & 1) != 0) 
				    {
						// CRC polynomial (reversed)
			        	reg = (CRCPOLY ^ (reg >> 1));
					} 
					else 
					{
						reg >>= 1;
					}

		        }
				_crcTable.Add(reg);
			}
		}

		/// <summary>
		/// For each top byte it shifts left eight times, XORing CRCPOLY and setting the low bit
		/// whenever the top bit is set. fix_crc_pos uses these entries to step the state back one
		/// byte.
		/// </summary>
		private static void InitCrcReverseTable()
		{
			if (_crcReverseTable == null)
			{
				_crcReverseTable = new List<uint>();
			}

			for (var i = 0u; i < 256; i++)
			{
				var reg = (i << 24);

				for (var j = 0u; j < 8; j++)
				{
					if ((reg & 0x80000000) != 0) 
				    {
						// CRC reverse polynomial
					    reg = ((reg ^ CRCPOLY) << 1) | 0x1;
					    reg &= INITXOR;
					} 
					else 
					{
					    reg = reg << 1;
					    reg &= INITXOR;
				    }
				}

				_crcReverseTable.Add(reg);
			}
		}


		/// <summary>
		/// One entry for each of the sixteen four-bit values; Crc32 indexes it with the state's top
		/// nibble.
		/// </summary>
		internal static uint[] StaticCrcTable =
		{
			0x00000000,
			0x04C11DB7,
			0x09823B6E,
			0x0D4326D9,
			0x130476DC,
			0x17C56B6B,
			0x1A864DB2,
			0x1E475005,
			0x2608EDB8,
			0x22C9F00F,
			0x2F8AD6D6,
			0x2B4BCB61,
			0x350C9B64,
			0x31CD86D3,
			0x3C8EA00A,
			0x384FBDBD
		};

		/// <summary>
		/// Rewinds a CRC state over length bytes and returns the resulting state as four bytes.
		/// DecryptMsk always passes fixPos 0, so the first loop is skipped and the bytes of
		/// initialXorValue fill fixedCrc. The state is then stepped back over those bytes and
		/// written in their place.
		/// </summary>
		private static byte[] fix_crc_pos(uint length, byte[] tcrcreg, uint fixPos, uint initialXorValue)
	    {
	        var fixedCrc = new byte[4];
			// ReSharper disable once RedundantAssignment
	        var crcState = BitConverter.ToUInt32(tcrcreg, 0);

	        // lock position to 4 byte boundary
	        fixPos %= length;

	        var ss = initialXorValue;

			// calculate initial crc to compute current position
	        for (var i = 0u; i < fixPos; i++)
	        {
	            ss = (uint) ((ss >> 8) ^ StaticCrcTable[(uint) ((ss & 0xFF) ^ (uint) (fixedCrc[i]))]);
	        }

	        for (var i = 0u; i < 4; i++)
	        {
                // remember current bytes to restore (= complete fix) later
	            fixedCrc[fixPos + i] = (byte) ((ss >> (int) (i * 8)) & 0xFF);
	        }

	        crcState ^= FINALXOR;

            // seek back from current position to position zero (restore phase 1)
	        for (var i = length - 1; i < fixPos - 1; i--)
	        {
                // The top byte picks the reverse-table entry, the remaining bytes shift up, and
                // the stored input byte is XORed into the low end.
                crcState = (((crcState << 8) & INITXOR) ^ CrcReverseTable[crcState >> 24] ^ fixedCrc[i]);
	        }

	        // restore bytes from here (restore phase 2)
	        for (long i = 0u; i < 4L; i++)
	        {
	            fixedCrc[fixPos + i] = (byte)((crcState >> (int)(i * 8)) & 0xFF);
	        }

	        return fixedCrc;
	    }


	}
}
