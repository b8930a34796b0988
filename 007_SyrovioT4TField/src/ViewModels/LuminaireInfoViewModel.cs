/*
 * Shows luminaire identification data read from the feature and lets the technician replace the
 * additional information text. The constructor copies the GTIN, the identification number, a
 * content format label and text decoded from the vendor-specific bytes into backing fields. It
 * chooses the byte range by content format version. The QR and location commands overwrite the
 * additional information with scanned text or with formatted GPS coordinates. Every property
 * setter raises change notification for all properties.
 */
using Acr.UserDialogs;
using MvvmCross.Commands;
using Syrovio.T4TField.Resources;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.KeyService.Contracts;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using ZXing.Mobile;

namespace Syrovio.T4TField.ViewModels
{
    class LuminaireInfoViewModel : BaseFeatureViewModel
    {
        private string contentFormatVersion;
        private string gtin;
        private string identificationNumber;
        private string additionalLuminaireInformation;

        /// <summary>
        /// Always 42 bytes long: the first 42 vendor-specific bytes for format version 3, and zeros
        /// otherwise.
        /// </summary>
        public byte[] VendorSpecificContentFirstValues;

        public ILuminaireInfoFeature LuminaireInfoFeature { get; }

        public IUserDialogs _userDialogs { get; }

        public LuminaireInfoViewModel(ILuminaireInfoFeature luminaireInfoFeature, IKeyService keyService, IUserDialogs userDialogs) : base(keyService)
        {
            Title = Resources.AppResources.F_LuminaireInfo;
            _userDialogs = userDialogs;
            IFeature feature = luminaireInfoFeature;
            Lock = feature.Info.Lock;
            IsEnabled = feature.Info.IsEnabled;
            // Editing is allowed only when the feature is enabled and its lock is not
            // LockedAndNotUnlockable. The value is computed once, here.
            EnableFeature = Lock != Syrovio.TFTBackend.DataModel.Feature.Contracts.ProtectionLock.LockedAndNotUnlockable && IsEnabled;
            // Must be assigned before the reads below, which all go through LuminaireInfoFeature.
            LuminaireInfoFeature = luminaireInfoFeature;

            // The backing fields are filled directly, so no change notification fires during
            // construction.
            gtin = LuminaireInfoFeature.OEMGTIN._numberProgrammingValue.ToString();
            identificationNumber = ((ulong)LuminaireInfoFeature.OEMIdentification).ToString();
            contentFormatVersion = RetrieveContentFormatID();
            additionalLuminaireInformation = ReadAdditionalLunimaireInfoProperty();
            VendorSpecificContentFirstValues = ReadVendorSpecificContentFirstValues();

            SetQRCommand = new MvxCommand(OnSetQRCommand);
            SetLocationCommand = new MvxCommand(OnSetLocationCommand);
        }

        public bool EnableFeature { get; }

        public ICommand SetQRCommand { get; set; }
        public ICommand SetLocationCommand { get; set; }

        private async void OnSetQRCommand()
        {
            MobileBarcodeScanner QrScanner = new MobileBarcodeScanner();
            var result = await QrScanner.Scan();
            // A null result (the scan cancelled) keeps the information as it is. Text
            // longer than 60 characters keeps only its first 60, so a 75-character code loses its
            // last 15.
            if (result?.Text.Length > 60)
            {
                AdditionalLuminaireInformation = result?.Text.Substring(0, 60);
            }
            else if (result != null)
            {
                AdditionalLuminaireInformation = result.Text;
            }
        }

        private async void OnSetLocationCommand()
        {
            try
            {
                // Asks for medium accuracy with a one-second timeout.
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(1));
                var position = await Geolocation.GetLocationAsync(request);

                if (position != null)
                {
                    // Three decimals in invariant culture keep a dot as the separator; for
                    // example, 12.34567 becomes "12.346". Latitude and longitude are joined with a
                    // space.
                    string latitude = position.Latitude.ToString("0.000", CultureInfo.InvariantCulture);
                    string longitude = position.Longitude.ToString("0.000", CultureInfo.InvariantCulture);
                    string location = latitude + " " + longitude;
                    AdditionalLuminaireInformation = location;
                }
                else
                {
                    // The alert runs on a thread-pool task that is not awaited, so the command
                    // returns without waiting for it.
                    Task.Run(async () =>
                    {
                        await _userDialogs.AlertAsync(AppResources.F_NoGPSLocation);
                    }).GetAwaiter();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the location request shows the same alert, and its message is
                // logged.
                Task.Run(async () =>
                {
                    await _userDialogs.AlertAsync(AppResources.F_NoGPSLocation);
                }).GetAwaiter();
                Logger.TaggedTrace("Exception LuminaireInfoViewModel.OnSetLocationCommand: " + ex.Message);
            }
        }

        public string ContentFormatVersion
        {
            get
            {
                return contentFormatVersion;
            }
            set
            {
                contentFormatVersion = value;
                RaiseAllPropertiesChanged();
            }
        }

        public string Gtin
        {
            get
            {
                return gtin;
            }
            set
            {
                gtin = value;
                RaiseAllPropertiesChanged();
            }
        }

        public string IdentificationNumber
        {
            get
            {
                return identificationNumber;
            }
            set
            {
                identificationNumber = value;
                RaiseAllPropertiesChanged();
            }
        }

        public string AdditionalLuminaireInformation
        {
            get
            {
                return additionalLuminaireInformation;
            }
            set
            {
                additionalLuminaireInformation = value;
                RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Maps versions 0, 2 and 3 to their labels. Every other value, 1 included, gives the none
        /// label.
        /// </summary>
        public string RetrieveContentFormatID()
        {// Content Format Version

            switch (LuminaireInfoFeature.ContentFormatVersion)
            {
                case 0: //No defined alignment
                    return AppResources.F_LuminaireInfoType0;

                case 2: //Short alignment
                    return AppResources.F_LuminaireInfoType2;

                case 3: //Long alignment
                    return AppResources.F_LuminaireInfoType3;

                default:
                    return AppResources.F_LuminaireInfoNone;
            }
        }

        public byte[] ReadVendorSpecificContentFirstValues()
        {
            if (LuminaireInfoFeature.ContentFormatVersion == 3)
            {
                byte[] temp = new byte[42];
                for (int i = 0; i <42; i++)
                {
                    temp[i] = LuminaireInfoFeature.VendorSpecificContent[i];
                }
                return temp;
            }
            else
            {
                return new byte[42];
            }
        }

        /// <summary>
        /// Picks the text bytes by format version: version 0 reads bytes 0 to 41, version 2 reads
        /// bytes 16 to 40, and version 3 reads bytes 41 to 100. Each range becomes a hex string and
        /// is turned back into characters by ConvertHex. Other versions give an empty string.
        /// VendorSpecificContent must be long enough for the chosen range, otherwise the indexing
        /// throws out of the constructor.
        /// </summary>
        public string ReadAdditionalLunimaireInfoProperty()
        {
            switch (LuminaireInfoFeature.ContentFormatVersion) // Content Format Version
            {                                                  // Vendor Specific Content
                case 0: //No defined alignment
                    byte[] tempA = new byte[42];
                    for (int i = 0; i < 42; i++)
                    {
                        tempA[i] = LuminaireInfoFeature.VendorSpecificContent[i];
                    }
                    string ByteArrayToStringA = BitConverter.ToString(tempA).Replace("-", "");
                    return ConvertHex(ByteArrayToStringA);

                case 2: //Short alignment
                    byte[] tempC = new byte[25];
                    for (int i = 0; i < 25; i++)
                    {
                        tempC[i] = LuminaireInfoFeature.VendorSpecificContent[i + 16];
                    }
                    string ByteArrayToStringC = BitConverter.ToString(tempC).Replace("-", "");
                    return ConvertHex(ByteArrayToStringC);

                case 3: //Long alignment
                    byte[] tempL = new byte[60];
                    for (int i = 0; i < 60; i++)
                    {
                        tempL[i] = LuminaireInfoFeature.VendorSpecificContent[i + 41];
                    }
                    string ByteArrayToStringL = BitConverter.ToString(tempL).Replace("-", "");
                    return ConvertHex(ByteArrayToStringL);

                default:
                    return "";
            }
        }

        /// <summary>
        /// Turns each pair of hex digits into the character with that code, so "4142" gives "AB".
        /// It then drops every NUL and 'ÿ' character, which come from the bytes 0x00 and 0xFF. Any
        /// exception, such as Substring throwing on an odd-length string, is printed, and an empty
        /// string is returned.
        /// </summary>
        public static string ConvertHex(String hexString)
        {
            try
            {
                string ascii = string.Empty;

                for (int i = 0; i < hexString.Length; i += 2)
                {
                    String hs = string.Empty;

                    hs = hexString.Substring(i, 2);
                    UInt64 decval = Convert.ToUInt64(hs, 16);
                    long value = Convert.ToInt64(hs, 16);
                    Char character = Convert.ToChar(value);
                    ascii += character;
                }
                char[] delimiters = { 'ÿ', '\x00' };

                string finale = delimiters.Aggregate(ascii, (c1, c2) => c1.Replace(c2.ToString(), ""));

                return finale;
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return string.Empty;
        }
    }
}
