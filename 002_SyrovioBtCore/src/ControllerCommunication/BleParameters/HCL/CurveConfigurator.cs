/*
 * Reads and writes lighting curves one 17-byte packet at a time, each packet holding a 2-byte
 * header plus one chunk of three 5-byte points. The bit-field properties pack header fields into
 * Data[0] and Data[1] in place. GetDataAsync sets the curve id and packet number in Data before
 * each GetAsync call, then joins the returned chunks into one buffer. SetDataAsync pads the
 * caller's curve to whole chunks and sends them in order, stopping at the first failure. The
 * static helpers build or read a 2-byte header from plain arrays without touching Data.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Models.HCL;
using Syrovio.Bt.Core.Utils;
using System;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL
{
    /// <summary>
    /// Class CurveConfigurator.
    /// Implements the <see cref="Syrovio.Bt.Core.ControllerCommunication.BleParameters.PcsParameter{System.Byte[]}" />
    /// </summary>
    /// <seealso cref="Syrovio.Bt.Core.ControllerCommunication.BleParameters.PcsParameter{System.Byte[]}" />
    public class CurveConfigurator : PcsParameter<byte[]>
    {
        #region Used Enums
        /// <summary>
        /// Layout of header byte 1: the target group sits in bits 0-3 and the total chunk count in
        /// bits 4-7, so the count field can hold up to 15.
        /// </summary>
        public enum Header2BitSize : byte
        {
            TargetGroup = 4,
            TotChunk = 4
        }

        public enum Header2BitIndex : byte
        {
            TargetGroup = 0,
            TotChunk = 4
        }

        /// <summary>
        /// Layout of header byte 0: bit 0 is enabled, bit 1 is the curve id, bit 2 is the config
        /// view, bits 3-5 are the packet number and bits 6-7 are the curve type. Three packet bits
        /// give 0-7, which covers the eight chunks allowed by _maxHclChunks.
        /// </summary>
        public enum HeaderBitSize : byte
        {
            CurveId = 1,
            Enabled = 1,
            SetConfigView = 1,
            PacketNr = 3,
            CurveType = 2,
        }
        public enum HeaderBitIndex : byte
        {
            Enabled = 0,
            CurveId = 1,
            SetConfigView = 2,
            PacketNr = 3,
            CurveType = 6,
        }


        public enum MetaDataIndexes : byte
        {
            Header = 0,
            Header2 = 1
        }

        public enum CurveTypes : byte
        {
            LightLevelColorTemperature = 0,
            SetPointColorTemperature = 1,
            RgbwColorSpace = 2,
            NotUsed = 3
        }


        public enum CurvesSetView
        {
            Basic = 0,
            Advanced = 1
        }



        #endregion
        #region Parameter Data Limits

        /// <summary>
        /// 17 bytes is the 2-byte header plus one 15-byte chunk, so each transfer carries exactly
        /// one chunk.
        /// </summary>
        public const int PackageSize = 17;
        public const byte HeaderSize = 2; // Header is dByte
        public const byte BytesPerPoint = 5; // 5 Byte per point
        public const byte PointPerChunk = 3; // 3 point per chunk
        private const byte _bytesPerChunk = BytesPerPoint * PointPerChunk;
        private const byte _maxHclChunks = 8;
        /// <summary>
        /// 2 + 5 * 3 * 8 = 122 bytes, which is the header plus 24 points in eight chunks.
        /// </summary>
        public const int MaxSize = HeaderSize + (BytesPerPoint * PointPerChunk * _maxHclChunks);
        #endregion
        #region Parameter fields

        /// <summary>
        /// Each header property reads or rewrites only its own bits of Data[0] through BitUtils, so
        /// setting one field leaves the others as they were.
        /// </summary>
        public byte CurveId
        {
            get => BitUtils.GetMultiBit(Data[0], (byte)HeaderBitIndex.CurveId, (byte)HeaderBitSize.CurveId);
            set => Data[0] = BitUtils.SetMultiBit(Data[0], value, (byte)HeaderBitIndex.CurveId, (byte)HeaderBitSize.CurveId);
        }

        public bool Enabled
        {
            get => BitUtils.GetMultiBit(Data[0], (byte)HeaderBitIndex.Enabled, (byte)HeaderBitSize.Enabled) == 1;
            set => Data[0] = BitUtils.SetMultiBit(Data[0], value ? (byte)1 : (byte)0, (byte)HeaderBitIndex.Enabled, (byte)HeaderBitSize.Enabled);
        }

        public byte SetConfigView
        {
            get => BitUtils.GetMultiBit(Data[0], (byte)HeaderBitIndex.SetConfigView, (byte)HeaderBitSize.SetConfigView);
            set => Data[0] = BitUtils.SetMultiBit(Data[0], value, (byte)HeaderBitIndex.SetConfigView, (byte)HeaderBitSize.SetConfigView);
        }

        public byte PacketNr
        {
            get => BitUtils.GetMultiBit(Data[0], (byte)HeaderBitIndex.PacketNr, (byte)HeaderBitSize.PacketNr);
            set => Data[0] = BitUtils.SetMultiBit(Data[0], value, (byte)HeaderBitIndex.PacketNr, (byte)HeaderBitSize.PacketNr);
        }

        public CurveTypes CurveType
        {
            get => (CurveTypes)BitUtils.GetMultiBit(Data[0], (byte)HeaderBitIndex.CurveType, (byte)HeaderBitSize.CurveType);
            set => Data[0] = BitUtils.SetMultiBit(Data[0], (byte)value, (byte)HeaderBitIndex.CurveType, (byte)HeaderBitSize.CurveType);
        }



        /// <summary>
        /// TargetGroup and TotalChunks share Data[1], one nibble each.
        /// </summary>
        public byte TargetGroup
        {
            get => BitUtils.GetMultiBit(Data[(byte)MetaDataIndexes.Header2], (byte)Header2BitIndex.TargetGroup, (byte)Header2BitSize.TargetGroup);
            set => Data[(byte)MetaDataIndexes.Header2] = BitUtils.SetMultiBit(Data[(byte)MetaDataIndexes.Header2], value, (byte)Header2BitIndex.TargetGroup, (byte)Header2BitSize.TargetGroup);
        }

        public byte TotalChunks
        {
            get => BitUtils.GetMultiBit(Data[(byte)MetaDataIndexes.Header2], (byte)Header2BitIndex.TotChunk, (byte)Header2BitSize.TotChunk);
            set => Data[(byte)MetaDataIndexes.Header2] = BitUtils.SetMultiBit(Data[(byte)MetaDataIndexes.Header2], value, (byte)Header2BitIndex.TotChunk, (byte)Header2BitSize.TotChunk);
        }
        #endregion
        /// <summary>
        /// Data starts as a 17-byte buffer and is reused for every chunk sent or received.
        /// </summary>
        public CurveConfigurator(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.CurvesTimers,
                1,
                PropertyType.Medium,
                nameof(CurveConfigurator),
                StopConditions.None,
                8), parameterHandler, new byte[PackageSize])
        {

        }

        /// <summary>
        /// Gets the parameters asynchronous.
        /// </summary>
        /// <returns>Task&lt;(System.Boolean, System.Byte[])&gt;.</returns>
        public async Task<(bool sucess, byte[] data)> GetDataAsync(byte curveId)
        {
            bool isOperationSuccess = false;
            byte[] DataRaw = new byte[PackageSize];
            bool forceLoad = true;

            // Curve ids of 2 and above skip the loop, and the method returns false with 17 zero
            // bytes.
            if (curveId < 2)
            {
                // The limit starts at the maximum so the loop can run before the real count is
                // known. It is replaced once the first packet arrives.
                byte TotChunk = _maxHclChunks;

                isOperationSuccess = false;
                for (byte i = 0; i < TotChunk; i++)
                {//Loop until TotChunk has been retrieved

                    // Data is re-initialized before every request, and then the curve id and
                    // packet number are written into its header for that request.
                    HclParametersUtils.InitializeDataParametes(Data);
                    CurveId = curveId;
                    PacketNr = i;
                    (isOperationSuccess, var raw) = await GetAsync(forceLoad);
                    if (isOperationSuccess)
                    {//Get parameter succes, copy data info local array
                        if (i == 0)
                        {
                            Array.Copy(raw, 0, DataRaw, 0, PackageSize);/// copy all informantion from payload ( I put all here to be reliable for future changes)
                            // The chunk count comes from the TotalChunks bits held in Data, not
                            // from raw.
                            TotChunk = TotalChunks;  //Local ref. TotChunk used as counter -first pack
                            // The buffer is sized to the header plus the reported chunks. For
                            // example, 3 chunks give 2 + 45 = 47 bytes. A count of 0 shrinks it to
                            // the 2 header bytes, and the loop then ends.
                            Array.Resize(ref DataRaw, HeaderSize + (TotChunk * _bytesPerChunk));
                        }
                        else
                        {/// Only copy from byte 2, i.e points data
                            // Each later packet contributes only its 15 point bytes, placed after
                            // the earlier chunks. For example, chunk 2 lands at offset 2 + 2 * 15
                            // = 32.
                            Array.Copy(raw, HeaderSize, DataRaw, HeaderSize + (i * _bytesPerChunk), _bytesPerChunk);/// remove header (2 byte)
                        }
                    }
                    else
                    {//Any Error stop, break loop and return exit flag
                        // On a failed read the partly filled buffer is still returned, together
                        // with false.
                        isOperationSuccess = false;
                        break;
                    }
                }
            }
            return (isOperationSuccess, DataRaw);
        }
        /// <summary>
        /// Sets the parameters asynchronous.
        /// </summary>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async Task<bool> SetDataAsync(byte[] curveByteArray)
        {
            bool resultValue = false;
            // Input of 2 bytes or fewer holds no points, so nothing is sent and false is returned.
            if (curveByteArray.Length > CurveConfigurator.HeaderSize)
            {
                var curveDataSize = curveByteArray.Length - CurveConfigurator.HeaderSize;
                // The point count is taken before padding and is what the 24-point limit in the
                // later check applies to.
                var curvePointsCount = curveDataSize / BytesPerPoint;
                // 05.03.2018 Data is divided in 3 points, since each point is 5 bytes => 15
                // We need to check if we have a correct packet or apply some padding -> e.g. filling with 0
                if ((curveDataSize % _bytesPerChunk) != 0 && (curveDataSize % BytesPerPoint) == 0) // Padding needed
                {
                    // Whole points that do not fill a chunk are padded up to the next multiple of
                    // 15. For example, 4 points are 20 data bytes, 20 % 15 = 5, so 10 padding
                    // bytes are added, and two invalid points go at offsets 22 and 27 of the
                    // 32-byte array.
                    int paddingLength = _bytesPerChunk - (curveDataSize % _bytesPerChunk);
                    var originalSize = curveByteArray.Length;
                    // Array.Resize gives the local parameter a new array, so the caller's array
                    // keeps its original length.
                    Array.Resize(ref curveByteArray, originalSize + paddingLength);
                    for (int i = originalSize; i < curveByteArray.Length; i += BytesPerPoint) // Add some invalid points at the end
                    {
                        HclPoint.InvalidPointData.CopyTo(curveByteArray, i);
                    }
                }
                var curveDataSizeRecalculated = curveByteArray.Length - CurveConfigurator.HeaderSize;
                var numberHclPackages = curveDataSizeRecalculated / _bytesPerChunk;
                
                // The check uses the unpadded size. Data whose length is not a multiple of 5 was
                // never padded and fails here, which returns false without sending anything.
                if ((numberHclPackages <= _maxHclChunks) && (curveDataSize % CurveConfigurator.BytesPerPoint) == 0 && (curvePointsCount <= 24))
                {

                    for (byte i = 0; i < numberHclPackages; i++)
                    {/// split dataArray into packages
                        HclParametersUtils.InitializeDataParametes(Data);
                        /// Copying raw data header
                        Array.Copy(curveByteArray, 0, Data, 0, CurveConfigurator.HeaderSize);
                        // The caller's header is copied first, and then PacketNr and TotalChunks
                        // are overwritten. Whatever the caller put in those bits is replaced by
                        // the real chunk index and count.
                        PacketNr = i; //Curve Packet counter
                        TotalChunks = (byte)numberHclPackages; //Total packets transmited by HLC app

                        // Chunk i is copied from offset 2 + i * 15 of the padded input into the 15
                        // bytes after the header in Data.
                        Array.Copy(curveByteArray, HeaderSize + (i * _bytesPerChunk), Data, HeaderSize, _bytesPerChunk);
                        resultValue = await SetAsync(Data);
                        if (!resultValue)
                        {//Any Error stop, exit
                            // Chunks are sent in order, and the first failed SetAsync stops the
                            // rest from being sent.
                            break;
                        }
                    }

                }
            }
            // The result is that of the last SetAsync attempted, so true means every chunk was
            // accepted.
            return resultValue;
        }

        /// <summary>
        /// The result is boxed with a different type per case: byte for CurveId, bool for Enabled,
        /// CurvesSetView for SetConfigView and CurveTypes for CurveType. Callers must unbox it to
        /// the matching type.
        /// </summary>
        public static object GetHclCurveHeader(byte[] headerData, CurveConfigurator.HeaderBitIndex headerProp)
        {
            switch (headerProp)
            {
                case CurveConfigurator.HeaderBitIndex.CurveId:
                    return (byte)BitUtils.GetMultiBit(headerData[0], (byte)CurveConfigurator.HeaderBitIndex.CurveId, (byte)CurveConfigurator.HeaderBitSize.CurveId);
                case CurveConfigurator.HeaderBitIndex.Enabled:
                    return BitUtils.GetMultiBit(headerData[0], (byte)CurveConfigurator.HeaderBitIndex.Enabled, (byte)CurveConfigurator.HeaderBitSize.Enabled) == 1;
                case CurveConfigurator.HeaderBitIndex.SetConfigView:
                    return (CurvesSetView)BitUtils.GetMultiBit(headerData[0], (byte)CurveConfigurator.HeaderBitIndex.SetConfigView, (byte)CurveConfigurator.HeaderBitSize.SetConfigView);
                case CurveConfigurator.HeaderBitIndex.CurveType:
                    return (CurveTypes)BitUtils.GetMultiBit(headerData[0], (byte)CurveConfigurator.HeaderBitIndex.CurveType, (byte)CurveConfigurator.HeaderBitSize.CurveType);
                // PacketNr falls through to here and gets a boxed int 0, so unboxing it as byte
                // throws InvalidCastException.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Only TargetGroup is decoded. TotChunk returns a boxed int 0.
        /// </summary>
        public static object GetHclCurveHeader2(byte[] headerData, CurveConfigurator.Header2BitIndex headerProp)
        {
            if (headerProp == CurveConfigurator.Header2BitIndex.TargetGroup)
            {
                return (byte)BitUtils.GetMultiBit(headerData[1], (byte)CurveConfigurator.Header2BitIndex.TargetGroup, (byte)CurveConfigurator.Header2BitSize.TargetGroup);
            }
            else
            {
                return 0;
            }
        }
        public static byte[] SetHclCurveHeader(byte curveId, bool enabled, CurvesSetView curveView, byte curvePointsNr, CurveTypes curveType = CurveTypes.LightLevelColorTemperature, byte targetGroup = 0x0F)
        {
            byte[] DataRaw = new byte[HeaderSize];

            // Three points fit in one chunk, so the chunk count is rounded up. For example, 7
            // points give Math.Ceiling(7 / 3.0) = 3, and 0 points give 0.
            double packetNumberlCount = Math.Ceiling(curvePointsNr / (double)PointPerChunk);

            /// Byte 0
            DataRaw[0] = BitUtils.SetMultiBit(DataRaw[0], curveId, (byte)HeaderBitIndex.CurveId, (byte)HeaderBitSize.CurveId); // Set Curve Id
            DataRaw[0] = BitUtils.SetMultiBit(DataRaw[0], enabled ? (byte)1 : (byte)0, (byte)HeaderBitIndex.Enabled, (byte)HeaderBitSize.Enabled);
            DataRaw[0] = BitUtils.SetMultiBit(DataRaw[0], (byte)curveView, (byte)HeaderBitIndex.SetConfigView, (byte)HeaderBitSize.SetConfigView); // 0: Basic curve/ 1: Advanced curve
            DataRaw[0] = BitUtils.SetMultiBit(DataRaw[0], (byte)curveType, (byte)HeaderBitIndex.CurveType, (byte)HeaderBitSize.CurveType);

            /// Byte 1
            DataRaw[1] = BitUtils.SetMultiBit(DataRaw[1], targetGroup, (byte)Header2BitIndex.TargetGroup, (byte)Header2BitSize.TargetGroup); // goup info
            // The packet-number bits of byte 0 stay 0 here. SetDataAsync overwrites both the
            // packet number and this count when it sends.
            DataRaw[1] = BitUtils.SetMultiBit(DataRaw[1], (byte)packetNumberlCount, (byte)Header2BitIndex.TotChunk, (byte)Header2BitSize.TotChunk); // Total number of packets

            return DataRaw;
        }
    }
}
