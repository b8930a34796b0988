/*
 * Turns long sub-device and property names into short codes through three case-insensitive
 * dictionaries, and holds two lists of names in the converted "code:property" form.
 * ConvertDaliPropertyName splits a name on ':'. A name with exactly two parts has each half looked
 * up on its own and is then rejoined. Any other name keeps only its first part, which is looked up
 * among the Dali properties and given the "da:" prefix. Parts with no entry pass through
 * unchanged, so the conversion never fails on an unknown name.
 */
using System;
using System.Collections.Generic;

namespace Syrovio.TFTBackend.RestService
{
    /// <summary>
    /// Class for preparing names of properties.
    /// </summary>
    internal static class ProgrammingNameConverter
    {
        /// <summary>
        /// Case-insensitive comparer for the name dictionaries.
        /// </summary>
        private static StringComparer comparer = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Dictionary for preparing names of sub-devices.
        /// </summary>
        public static Dictionary<string, string> SubDeviceDictionary = new Dictionary<string, string>(comparer)
        {
            {"Astro-0", "as0" },
            {"Astro-1", "as1" },
            {"Astro-2", "as2" },
            {"Bank1", "in1" },
            {"Bank207", "in7" },
            {"ConstLum-0","cl0" },
            {"D2D-0","dd0" },
            {"D2W-0","dw0" },
            {"DexalPSU-0","dx0" },
            {"DG-0","dg0" },
            {"Emergency-0","em0" },
            {"EOL-0","eo0" },
            {"GFM-0", "gf0" },
            {"GFM-1", "gf1" },
            {"Info-0", "op0" },
            {"MD-0", "md0" },
            {"MSK-0", "ms0" },
            {"OTConfig-0", "ot0" },
            {"OTConfig-1", "ot1" },
            {"OTConfig-2", "ot2" },
            {"OTConfig-3", "ot3" },
            {"PD-0", "pd0" },
            {"PwmConfig-0", "pw0" },
            {"SD-0", "sd0" },
            {"SD-1", "sd1" },
            {"TDiCorridor-0", "td0" },
            {"TDiCorridor-1", "td1" },
            {"TDiCorridor-2", "td2" },
            {"TDiCorridor-3", "td3" },
            {"TDiCorridor-4", "td4" },
            {"TDiCorridor-5", "td5" },
            {"TF-0", "tf0" },
            {"ThermProt-0", "tp0" },
            {"ThermProt-1", "tp1" },
            {"ThermProt-2", "tp2" },
            {"TWA-0","tw0" },
            {"ZeroToTen-0", "zt0" }
        };

        /// <summary>
        /// Dictionary for preparing names of properties.
        /// </summary>
        public static Dictionary<string, string> PropertyDictionary = new Dictionary<string, string>(comparer)
        {
            { "Command-ClmEnable", "EN" },
            { "ConfigLock-DaliParamLock", "Lock" },
            { "AdjustmentLevel0", "L0" },
            { "AdjustmentLevel1", "L1" },
            { "AdjustmentLevel2", "L2" },
            { "AdjustmentLevel3", "L3" },
            { "AdjustmentLevel4", "L4" },
            { "AdjustmentLevel5", "L5" },
            { "AdjustmentLevel6", "L6" },
            { "AdjustmentLevel7", "L7" },
            { "AdjustmentLevel8", "L8" },
            { "Time0", "T0" },
            { "Time1", "T1" },
            { "Time2", "T2" },
            { "Time3", "T3" },
            { "Time4", "T4" },
            { "Time5", "T5" },
            { "Time6", "T6" },
            { "Time7", "T7" },
            { "Time8", "T8" },
        };

        /// <summary>
        /// Dictionary for preparing names of Dali properties.
        /// </summary>
        public static Dictionary<string, string> DaliPropertyDictionary = new Dictionary<string, string>(comparer)
        {
            { "PowerOnLevel", "po" },
            { "SystemFailureLevel", "sf" },
            { "MaxLevel", "ma" },
            { "MinLevel", "mi" },
            { "DimmingCurve", "dc" },
            { "MinLevelDummy", "MinLevelDummy" },
            { "FadeRate", "FadeRate" },
            { "FadeTime", "FadeTime" },
            { "ExtendedFadeTimeBase", "ExtendedFadeTimeBase" },
            { "ExtendedFadeTimeMultiplier", "ExtendedFadeTimeMultiplier" },
            { "OperatingMode", "OperatingMode" },
            { "FastFadeTime", "FastFadeTime" },
            { "Address", "Address" },
            { "LowGroup", "LowGroup" },
            { "HighGroup", "HighGroup" },
            { "Scene0", "Scene0" },
            { "Scene1", "Scene1" },
            { "Scene2", "Scene2" },
            { "Scene3", "Scene3" },
            { "Scene4", "Scene4" },
            { "Scene5", "Scene5" },
            { "Scene6", "Scene6" },
            { "Scene7", "Scene7" },
            { "Scene8", "Scene8" },
            { "Scene9", "Scene9" },
            { "Scene10", "Scene10" },
            { "Scene11", "Scene11" },
            { "Scene12", "Scene12" },
            { "Scene13", "Scene13" },
            { "Scene14", "Scene14" },
            { "Scene15", "Scene15" }
        };

        /// <summary>
        /// Entries follow the "code:property" form that the conversion produces. For example, "ms0"
        /// is what "MSK-0" becomes. The "Pwd1-1" and "Pwd2-1" parts have no dictionary entry, so
        /// they match only when they arrive unchanged.
        /// </summary>
        public static List<string> PropertyPasswordMasked = new List<string>()
        {
            "ms0:MasterPwd",
            "ms0:ServicePwd",
            "Pwd1-1:Password",
            "Pwd2-1:Password"
        };

        /// <summary>
        /// Same "code:property" form as the masked list above. The two lists share no entry, so a
        /// name can be in at most one of them.
        /// </summary>
        public static List<string> NotWriteProperty = new List<string>()
        {
            "ms0:NewMasterPwd",
            "ms0:MasterPwdConfirm",
            "ms0:ServicePwdConfirm",
            "Pwd1-1:NewPassword",
            "Pwd1-1:PwdConfirm",
            "Pwd1-1:EncryptedPassword",
            "Pwd2-1:PwdConfirmation",
            "Pwd2-1:NewPassword",
            "Pwd2-1:EncryptedPassword"
        };

        /// <summary>
        /// Converting name of Dali property.
        /// </summary>
        public static string ConvertDaliPropertyName(string pName)
        {
            // Split has no part limit, so "a:b:c" gives three parts and falls into the branch
            // below. An empty name gives one empty part, and a null name throws before any lookup.
            string[] parts = pName.Split(':');
            if (parts.Length != 2)
            {
                // The first part is still looked up when there are three or more parts, so "X:Y:Z"
                // returns just "X" and the rest is dropped. "MaxLevel" or "maxlevel" becomes
                // "da:ma" because the comparer ignores case. "Scene3" becomes "da:Scene3" because
                // it maps to itself. An unknown name comes back without the prefix.
                return DaliPropertyDictionary.ContainsKey(parts[0]) ? DaliPropertiesPrefix + DaliPropertyDictionary[parts[0]] : parts[0];
            }

            // For example, "GFM-1:Time3" gives "gf1" here and "T3" below, so the result is
            // "gf1:T3". Matching ignores case, but an unmapped part keeps the caller's own casing.
            string subdevice = SubDeviceDictionary.ContainsKey(parts[0]) ? SubDeviceDictionary[parts[0]] : parts[0];
            // Only PropertyDictionary is searched here, so a Dali property name in the second
            // half, such as "x:MaxLevel", stays "MaxLevel" and gets no prefix.
            string property = PropertyDictionary.ContainsKey(parts[1]) ? PropertyDictionary[parts[1]] : parts[1];
            // Rejoining with ':' keeps the shape of the input, so "Foo:Bar" with no matching
            // entries comes back as "Foo:Bar".
            string result = subdevice + ":" + property;
            return result;
        }

        /// <summary>
        /// Prefix for Dali property.
        /// </summary>
        public const string DaliPropertiesPrefix = "da:";
    }
}
