/*
 * Collects the three notification payloads that make up one device reply and turns them into a
 * ParsedBleResult. The first payload is decoded as UTF-8 text, and its header fields (line byte,
 * result length, length and code) are cut out at fixed offsets after "0x" markers; every payload,
 * including the first, is stored as a line. When the third line arrives, the result is marked as
 * received, given the combined lines and handed back. The parser is then reset so the next reply
 * starts fresh.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Plugin.BLE.Abstractions.EventArgs;

namespace Syrovio.Xamarin.Core.Services.BleRequestService.Impl
{
    public class OutputParser : IOutputParser
    {
        private const string HexIdentifier = "0x";
        private const int ExpectedLines = 3;
        private ParsedBleResult _parsedBleResult;
        private int? _numberOfLines;
        private List<ICharacteristicResult> _lineList;


        /**
         * Processes the incomming output Bytarray and saves it in the ParsedBleResult until all three
         * lines have been received.
         *
         * Returns null while still in Progress.
         * Returns the BLESerciveResult when three lines have been parsed.
         */
        public ParsedBleResult ParseOutputNotification(byte[] result)
        {
            var charResult = new CharacteristicResult(result);
            // A null list marks the start of a reply, so this payload supplies the header fields.
            if(_lineList == null)
            {
                CreateParsedBleResult(charResult);
            }
            else
            {
                _lineList.Add(charResult);
            }

            if(_lineList.Count == ExpectedLines)
            {
                _parsedBleResult.ResultReceived = true;
                // The finished object is kept in a local before Reset replaces the field, so
                // Result afterwards shows a new, empty object.
                _parsedBleResult.Bytearray = new CharacteristicResult(_lineList);
                // Save reference for Parser Result.
                var lReference = _parsedBleResult;
                // Reset ParsedBleResult and LineList for reuse.
                Reset();

                return lReference;
            }
            else
            {
                // While fewer than three lines are held, callers get a fresh object with
                // ResultReceived false.
                return new ParsedBleResult(); //Return Empty Result if not all Lines have been parsed.
            }
        }

        public void Reset()
        {
            _parsedBleResult = new ParsedBleResult();
            _lineList = null;
        }

        public ParsedBleResult Result => _parsedBleResult;

        /// <summary>
        /// Reads Code as hexadecimal, so "1F" gives 31; a null result or null code gives 0.
        /// </summary>
        public int ResultCode => Convert.ToInt32(_parsedBleResult?.Code, 16);

        private void CreateParsedBleResult(ICharacteristicResult charResult)
        {
            var hexAsString = Encoding.UTF8.GetString(charResult.Value, 0, charResult.Value.Length);

            if (_parsedBleResult == null)
            {
                _parsedBleResult = new ParsedBleResult();
            }

            if (_lineList == null)
            {
                _lineList = new List<ICharacteristicResult>();
            }

            // The third raw byte of the first payload becomes the line value.
            _parsedBleResult.Line = charResult.Value[2];
            _parsedBleResult.ResultLength = GetResultLength(hexAsString);
            _parsedBleResult.Length = GetLength(hexAsString);
            _parsedBleResult.Code = GetHexCode(hexAsString);
            _lineList?.Add(charResult);
        }


        /**
         *  RESULTâ¦
         *  ââ¦<10Sâ+<Lineâ+<ReturnCodeâ+<ResultLengthSkâ+
         *  ââ¦<ResultSkâ+<bytarray>
         *  ââ¦<18âH>
         */
        private int GetResultLength(String fullString)
        {
            // For the text "A0x12 0x0A05", skipping past the first "0x" leaves "12 0x0A05" and
            // skipping past the next leaves "0A05"; the first two characters, "0A", then give 10.
            var hexOutPut = fullString?.Substring((fullString.IndexOf(HexIdentifier, StringComparison.Ordinal)) + 2);
            var resultLength = hexOutPut?.Substring(hexOutPut.IndexOf(HexIdentifier, StringComparison.Ordinal) +2);
            resultLength = resultLength?.Substring(0, 2);
            return Convert.ToInt32(resultLength,16);
        }

        /**
         *  â¦ <10SK>018001000026014â
         *  â¦ â¦
         *  â¦<10SKâ+<â+<Lineâ+<ReturnCodeâ+<ResultLength
         *  â¦ 10SKâ+180010000026014
         */
        private string GetHexCode(String fullString)
        {
            var hexOutPut = fullString?.Substring((fullString.IndexOf(HexIdentifier, StringComparison.Ordinal)) + 2);
            hexOutPut = hexOutPut?.Substring(hexOutPut.IndexOf(HexIdentifier, StringComparison.Ordinal)  + 2);
            // Same two skips as GetResultLength, then the two characters after the result-length
            // pair, so "A0x12 0x0A05" gives the code "05".
            hexOutPut = hexOutPut?.Substring(2);
            return  hexOutPut?.Substring(0, 2);
        }

        /**
         * â¦ <10SK>018001000026014â
         * â¦ â¦
         * â¦ <10SKâ+<â+<Lineâ+<ReturnCodeâ+<ResultLength
         *  0xFFFFFFFFFFFFFFFB01
         *
         *  Example:
         *   0xFFFFFFFFFFFFFFFC0401000054
         *   ^0xFFFFFFFFFFFFFFFB^01000260002
         */
        private int GetLength(String fullString)
        {
            var hexOutPut = fullString?.Substring((fullString.IndexOf(HexIdentifier, StringComparison.Ordinal)) + 2);
            // Unlike the other readers, this one parses everything after the second "0x", trimmed,
            // as a single hex number: "A0x12 0x0A05" gives 0x0A05, which is 2565.
            var receiveHexOutPut = hexOutPut?.Substring((hexOutPut.IndexOf(HexIdentifier, StringComparison.Ordinal))); 
            receiveHexOutPut = receiveHexOutPut?.Substring(2).Trim();

            return receiveHexOutPut != null ? Convert.ToInt32(receiveHexOutPut, 16) : 0;
        }
    }
}
