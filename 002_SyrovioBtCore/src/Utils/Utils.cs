/*
 * Stateless static helpers for the core, apart from one shared Random that both random-text
 * helpers lock. The sort helpers build a sorted copy with LINQ and then move each item into place,
 * so an ObservableCollection reports moves rather than being rebuilt. Name, description and
 * file-name normalisation all filter through GetOnlyAsciiSupportedString. EncodeName and
 * DecodeName pass extended names through Latin-1 bytes and base64. Most enum-to-text converters
 * share EnumToText, which prefers a resource string and otherwise splits the member name into
 * words.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.InputDevice;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils.MultiPushButton;

namespace Syrovio.Bt.Core.Utils
{
    /// <summary>
    /// General helpers of the core: value to text conversions for the screens and reports, HTML escaping,
    /// text normalisation of names typed by the user, random readable texts, sorting and byte helpers.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// PIR/stand-by time value that stands for "never" (infinite).
        /// </summary>
        public const ushort InfinitePirValue = ushort.MaxValue;

        /// <summary>
        /// Random is not safe for concurrent calls, so each use below takes a lock on this
        /// instance.
        /// </summary>
        private static readonly Random _random = new Random();

        #region Collections

        /// <summary>
        /// Adds the item once: an item already in the list is not added again.
        /// </summary>
        public static void AddSorted<T>(IList<T> list, T item)
        {
            // Contains uses the type's default equality, so an item equal to one already present
            // is dropped before any ordering is tried.
            if (list.Contains(item))
            {
                return;
            }

            // This is a linear scan that assumes the list is already sorted. The item goes before
            // the first element it is not greater than. For example, 4 into [1, 3, 5] passes 1 and
            // 3, stops at 5 and gives [1, 3, 4, 5]. Items that are not IComparable<T> are appended
            // at the end.
            if (item is IComparable<T> comparable)
            {
                int index = 0;
                while (index < list.Count && comparable.CompareTo(list[index]) > 0)
                {
                    index++;
                }
                list.Insert(index, item);
                return;
            }

            list.Add(item);
        }

        /// <summary>
        /// Sorts the list in place by the key (an observable collection moves its items, so bound lists follow).
        /// </summary>
        public static void Sort<T, TKey>(this IList<T> list, Func<T, TKey> keySelector, bool descending = false)
        {
            // ToList takes a copy of the sorted order, because Reorder rewrites the list while it
            // reads this copy. OrderBy is stable, so items with equal keys keep their relative
            // order.
            var sorted = descending ? list.OrderByDescending(keySelector).ToList() : list.OrderBy(keySelector).ToList();
            Reorder(list, sorted);
        }

        /// <summary>
        /// Sorts the list in place by a first and a second key.
        /// </summary>
        public static void SortWith2Keys<T, TKey1, TKey2>(this IList<T> list, Func<T, TKey1> keySelector1, Func<T, TKey2> keySelector2, bool descending = false)
        {
            // Items that tie on the first key are ordered by the second key, in the same
            // direction.
            var sorted = descending
                ? list.OrderByDescending(keySelector1).ThenByDescending(keySelector2).ToList()
                : list.OrderBy(keySelector1).ThenBy(keySelector2).ToList();
            Reorder(list, sorted);
        }

        private static void Reorder<T>(IList<T> list, IList<T> sorted)
        {
            // This walks the positions in order and brings the right item into each one. For
            // example, [c, a, b] sorted to [a, b, c]: at 0, a moves from index 1, giving [a, c,
            // b]; at 1, b moves from index 2, giving [a, b, c]; position 2 already matches.
            for (int i = 0; i < sorted.Count; i++)
            {
                // The static Equals also handles null items.
                if (Equals(list[i], sorted[i]))
                {
                    continue;
                }

                if (list is ObservableCollection<T> observable)
                {
                    // Move raises a single move notification per step, so bound views animate
                    // instead of reloading.
                    observable.Move(observable.IndexOf(sorted[i]), i);
                }
                else
                {
                    // A plain list is overwritten slot by slot. Since the copy holds exactly the
                    // list's items, the list ends up in sorted order.
                    list[i] = sorted[i];
                }
            }
        }

        #endregion

        #region Numbers and bytes

        public static double Clamp(double value, double min, double max)
        {
            // A NaN value fails both comparisons and is returned unchanged.
            return value < min ? min : value > max ? max : value;
        }

        public static bool IsBetween<T>(T value, T min, T max) where T : IComparable<T>
        {
            // Both ends are inclusive.
            return value.CompareTo(min) >= 0 && value.CompareTo(max) <= 0;
        }

        public static bool IsBetween(this double value, double min, double max)
        {
            return value >= min && value <= max;
        }

        public static byte[] SubArray(this byte[] data, int index, int length)
        {
            var result = new byte[length];
            // The result is always `length` bytes long. Only the bytes that exist past `index` are
            // copied and the rest stay zero. For example, a 4-byte array with index 2 and length 4
            // gives its last two bytes followed by two zeros.
            Array.Copy(data, index, result, 0, Math.Min(length, Math.Max(0, data.Length - index)));
            return result;
        }

        public static ushort ToUInt16(byte[] data)
        {
            // BitConverter reads the first two bytes in the machine's byte order and throws on a
            // shorter array.
            return BitConverter.ToUInt16(data, 0);
        }

        public static uint ToUInt32(byte[] data)
        {
            // This reads the first four bytes in the machine's byte order.
            return BitConverter.ToUInt32(data, 0);
        }

        public static int DaliValueToPercent(DaliLevel value)
        {
            // Math.Round rounds halves to even, so 12.5 becomes 12 and 13.5 becomes 14.
            return (int)Math.Round(value.Percent);
        }

        public static DaliLevel PercentToDaliValue(int value)
        {
            return DaliLevel.FromPercent(value);
        }

        #endregion

        #region Text

        /// <summary>
        /// Escapes a text for an HTML report.
        /// </summary>
        public static string EscapeHtml(string text)
        {
            // Null and empty both give an empty string rather than null.
            return string.IsNullOrEmpty(text) ? string.Empty : System.Net.WebUtility.HtmlEncode(text);
        }

        /// <summary>
        /// True when the text holds a character beyond 7-bit ASCII.
        /// </summary>
        public static bool ContainsAsciiExtended(this string text)
        {
            // Null counts as having no extended characters. Any code above 127 counts as extended,
            // Latin-1 or beyond.
            return text != null && text.Any(c => c > 127);
        }

        /// <summary>
        /// Keeps only the characters a controller can store: printable characters of the Latin-1 range.
        /// </summary>
        public static string GetOnlyAsciiSupportedString(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            // This keeps codes 32–126 and 160–255. Control characters, 127–159 and everything
            // above 255 are removed, so 'é' stays and '€' goes.
            return new string(text.Where(c => (c >= 32 && c < 127) || (c >= 160 && c <= 255)).ToArray());
        }

        /// <summary>
        /// Encodes a controller name for its 16-byte name field: a name with extended characters
        /// (at most 11 of them) is stored as the base64 text of its Latin-1 bytes.
        /// </summary>
        public static string EncodeName(this string name)
        {
            // Pure 7-bit names are stored as typed.
            if (!name.ContainsAsciiExtended())
            {
                return name;
            }

            // For example, "Küche" gives the five Latin-1 bytes 4B FC 63 68 65, which encode to
            // the eight characters "S/xjaGU=".
            return Convert.ToBase64String(Encoding.Latin1.GetBytes(name));
        }

        /// <summary>
        /// Decodes a name written by <see cref="EncodeName"/>.
        /// </summary>
        public static string DecodeName(this string name)
        {
            // Only a text whose length is a multiple of 4 and which ends in '=' is tried as
            // base64. An encoding of a byte count that is a multiple of 3 has no padding and comes
            // back unchanged.
            if (string.IsNullOrEmpty(name) || name.Length % 4 != 0 || !name.EndsWith("="))
            {
                return name;
            }

            try
            {
                var decoded = Encoding.Latin1.GetString(Convert.FromBase64String(name));
                // The decoded text is accepted only if it contains an extended character, since
                // EncodeName only base64-encodes names that have one; otherwise the input is
                // returned as it was.
                return decoded.ContainsAsciiExtended() ? decoded : name;
            }
            catch (FormatException)
            {
                // A text that fits the shape but is not valid base64 is returned as it is.
                return name;
            }
        }

        public static string NormalizeNameString(string oldValue, string newValue)
        {
            // The limit is chosen from the raw new value: if it has an extended character, the
            // coded name size applies instead of the plain one.
            return NormalizeString(oldValue, newValue, newValue.ContainsAsciiExtended() ? Constants.ControllerMaxNameSizeCoded : Constants.ControllerMaxNameSize);
        }

        public static string NormalizeDescriptionString(string oldValue, string newValue)
        {
            return NormalizeString(oldValue, newValue, Constants.ControllerMaxDescriptionSize);
        }

        public static string NormalizeFileNameString(string oldValue, string newValue)
        {
            if (newValue == null)
            {
                // Null leaves the previous value in place, the same rule NormalizeString follows.
                return oldValue;
            }

            var invalid = System.IO.Path.GetInvalidFileNameChars();
            // Latin-1 filtering comes first, then the platform's invalid file-name characters are
            // removed. No length limit or trimming is applied here.
            return new string(newValue.GetOnlyAsciiSupportedString().Where(c => !invalid.Contains(c)).ToArray());
        }

        private static string NormalizeString(string oldValue, string newValue, int maxLength)
        {
            if (newValue == null)
            {
                return oldValue;
            }

            // Only leading spaces are trimmed, and truncation comes after trimming. With a limit
            // of 5, "  abcdefg" becomes "abcdefg" and then "abcde".
            var normalized = newValue.GetOnlyAsciiSupportedString().TrimStart();
            return normalized.Length > maxLength ? normalized.Substring(0, maxLength) : normalized;
        }

        public static string GetHumanReadableFileName(string name)
        {
            var fileName = NormalizeFileNameString(string.Empty, name ?? string.Empty).Trim();
            // If nothing usable is left, the name falls back to a local-time stamp in the
            // yyyyMMdd_HHmmss format.
            return fileName.Length == 0 ? DateTime.Now.ToString("yyyyMMdd_HHmmss") : fileName;
        }

        /// <summary>
        /// A random text of pronounceable syllables, minLength + extraLength characters long.
        /// </summary>
        public static string GetHumanReadableRandomString(int extraLength, bool withSpaces, int minLength)
        {
            const string consonants = "bcdfghjklmnprstvwz";
            const string vowels = "aeiou";
            int length = minLength + extraLength;
            var text = new StringBuilder(length);
            lock (_random)
            {
                while (text.Length < length)
                {
                    // A space is never first and never follows another space, and it is chosen
                    // with a chance of 1 in 6. Spaces count towards the length.
                    if (withSpaces && text.Length > 0 && text[text.Length - 1] != ' ' && _random.Next(6) == 0)
                    {
                        text.Append(' ');
                        continue;
                    }

                    // Letters alternate by position parity: consonants at even indexes, vowels at
                    // odd ones. Because spaces are counted, a space can put two consonants or two
                    // vowels side by side across it.
                    text.Append(text.Length % 2 == 0 ? consonants[_random.Next(consonants.Length)] : vowels[_random.Next(vowels.Length)]);
                }
            }

            // This needs minLength + extraLength ≥ 1, because text[0] is read.
            text[0] = char.ToUpperInvariant(text[0]);
            // A space added as the final character is trimmed, so the result can be one character
            // shorter than requested.
            return text.ToString().TrimEnd();
        }

        /// <summary>
        /// A random password of 8 readable characters: syllables and two digits.
        /// </summary>
        public static string GetHumanReadableRandomPassword()
        {
            // Six letters in consonant-vowel order, lowercased, then Next(10, 100) adds exactly
            // two digits, 10–99, giving eight characters such as "bakutu47". The lock is taken
            // again because the first call has already released it.
            var word = GetHumanReadableRandomString(0, false, 6).ToLowerInvariant();
            lock (_random)
            {
                return word + _random.Next(10, 100).ToString();
            }
        }

        #endregion

        #region Value to text

        public static string ConvertControllerTypeToName(ControllerTypes type)
        {
            // Reflection finds the enum field with the same name and uses its EnumMember value. An
            // undefined numeric value has no such field, so its ToString text is returned.
            var member = typeof(ControllerTypes).GetField(type.ToString())?.GetCustomAttribute<EnumMemberAttribute>();
            return member?.Value ?? type.ToString();
        }

        public static string ConvertControllerStatusToIconName(bool isBusy)
        {
            return isBusy ? "Processor.png" : string.Empty;
        }

        public static string ConvertHclAndLightRegulationStateToIconName(HclStates hclState, LightRegulationState lightRegulationState, bool hasLightSensor)
        {
            // A running HCL wins over everything. Next, a controller with a light sensor shows
            // "lr_" plus the lowercased regulation state name. Otherwise there is no icon for an
            // unknown HCL state and the stopped icon for any other.
            if (hclState == HclStates.EnabledAndRunning)
            {
                return "hcl_running.png";
            }

            if (hasLightSensor)
            {
                return "lr_" + lightRegulationState.ToString().ToLowerInvariant() + ".png";
            }

            return hclState == HclStates.UnknownState ? string.Empty : "hcl_stopped.png";
        }

        public static string ConvertHclDiagnosticStatusToIconName(HclAllForegroundStates states)
        {
            // Only Suspended maps to the stopped icon; every other state shows as running.
            return states == HclAllForegroundStates.Suspended ? "hcl_stopped.png" : "hcl_running.png";
        }

        public static string ConvertIdInString(byte id)
        {
            // For example, 7 becomes "07 ", with a leading zero and a trailing space.
            return id.ToString("D2") + " ";
        }

        public static string ConvertKelvinString(ushort kelvin)
        {
            return kelvin + " K";
        }

        public static string ConvertFastPlaySpeedToString(HclCurveFastPlay.ExecutionSpeeds speed) => EnumToText(speed);

        public static string ConvertIpbFunctionSetToString(IpbFunctionSets functionSet) => EnumToText(functionSet);

        public static string ConvertPbcFunctionSetToString(PbcFunctionSets functionSet) => EnumToText(functionSet);

        public static string ConvertPbcFunctionSetToDescription(PbcFunctionSets functionSet)
        {
            // If the resource is missing, the format "{0}" leaves just the function set text.
            return string.Format(AppResources.PbcFuncSet_Name ?? "{0}", ConvertPbcFunctionSetToString(functionSet));
        }

        public static string ConvertLsPdActionsToString(LsPdActionsFlags actions) => EnumToText(actions);

        /// <summary>
        /// The commands of an integrated single push button with this function set.
        /// </summary>
        public static string ConvertIpb1ButFunctionSetToDescription(IpbFunctionSets functionSet)
        {
            var set = IpbUtils.LoadIpbFunctionSet(functionSet);
            // If no function set data can be loaded, the enum text is shown instead.
            return set == null ? ConvertIpbFunctionSetToString(functionSet) : DescribePushButton(set.ChannelA);
        }

        /// <summary>
        /// The commands of the two integrated push buttons with this function set.
        /// </summary>
        public static string ConvertIpb2ButFunctionSetToDescription(IpbFunctionSets functionSet)
        {
            var set = IpbUtils.LoadIpbFunctionSet(functionSet);
            return set == null
                ? ConvertIpbFunctionSetToString(functionSet)
                : "A: " + DescribePushButton(set.ChannelA) + "\nB: " + DescribePushButton(set.ChannelB);
        }

        private static string DescribePushButton(PbConfigurationBase channel)
        {
            if (channel == null)
            {
                return string.Empty;
            }

            // The short, long and double press descriptions are joined with no separator of their
            // own. The first item of each pair is cast to PbCommands.
            return PbcUtils.PbCommandDescription(PbActions.ShortPress, (PbCommands)channel.CommandExtendedSp.Item1, channel.CommandExtendedSp.Item2)
                + PbcUtils.PbCommandDescription(PbActions.LongPress, (PbCommands)channel.CommandExtendedLp.Item1, channel.CommandExtendedLp.Item2)
                + PbcUtils.PbCommandDescription(PbActions.DoublePress, (PbCommands)channel.CommandExtendedDp.Item1, channel.CommandExtendedDp.Item2);
        }

        public static string ConvertPbActionToString(PbActions action, bool shortVersion = false)
        {
            var text = EnumToText(action);
            // The short version keeps the first word. For example, ShortPress without a resource
            // becomes "Short Press" and then "Short".
            return shortVersion ? text.Split(' ')[0] : text;
        }

        public static string ConvertPushButtonBehaviourToString(PushButtonBehaviours behaviour) => EnumToText(behaviour);

        public static string ConvertStateAfterPowerFailureValueToString(StatesAfterFailure state) => EnumToText(state);

        public static string ConvertSwitchOnModeToString(SwitchOnModeState mode) => EnumToText(mode);

        public static string ConvertTwDetectionModeValueToString(TwDetectionModes mode) => EnumToText(mode);

        public static string ConvertPeripheralConnectionTypeToName(ControllerCommunication.BleParameters.Network.PeripheralConnectionType type) => EnumToText(type);

        public static string ConvertPeripheralTypeToName(PeripheralType type) => EnumToText(type);

        public static TimeSpan ConvertPirValueToTimeSpan(ushort value)
        {
            // The value is taken as plain seconds, so InfinitePirValue becomes 65535 s rather than
            // "never". Callers must check for it first.
            return TimeSpan.FromSeconds(value);
        }

        public static ushort ConvertTimeSpanToPirValue(TimeSpan value)
        {
            // The value is rounded to whole seconds with halves to even and clamped to 0..65535. A
            // negative span gives 0, and anything from 18:12:15 up gives 65535, which equals
            // InfinitePirValue.
            return (ushort)Clamp(Math.Round(value.TotalSeconds), 0, ushort.MaxValue);
        }

        public static string ConvertSecondsValueToString(ushort seconds)
        {
            var time = TimeSpan.FromSeconds(seconds);
            // For example, 75 gives "1:15" and 3725 gives "1:02:05". Since a ushort stays under 24
            // hours, the hour component is the full hour count.
            return time.TotalHours >= 1 ? time.ToString(@"h\:mm\:ss") : time.ToString(@"m\:ss");
        }

        public static string ConvertPirValueWithInfiniteToString(ushort value)
        {
            // The infinity sign stands for the "never" value.
            return value == InfinitePirValue ? "\u221E" : ConvertSecondsValueToString(value);
        }

        public static string ConvertSwitchoffDelayTimeValueToString(ushort value)
        {
            return ConvertSecondsValueToString(value);
        }

        /// <summary>
        /// The text of an enum value: the resource of the same name where there is one, else its name in words.
        /// </summary>
        private static string EnumToText(Enum value)
        {
            var name = value.ToString();
            // The resource key is the member name, looked up in the culture AppResources currently
            // uses.
            var text = AppResources.ResourceManager.GetString(name, AppResources.Culture);
            // Without a resource, a space goes before each capital that follows a lowercase letter
            // or digit: "ShortPress" becomes "Short Press", while "HCLMode" stays as it is.
            return text ?? Regex.Replace(name, "(?<=[a-z0-9])([A-Z])", " $1");
        }

        #endregion
    }
}
