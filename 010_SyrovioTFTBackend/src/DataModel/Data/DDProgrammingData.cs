/*
 * Maps a programming job read from JSON onto properties. Each JsonProperty attribute binds a short
 * snake_case key to a readable C# name, so the incoming text must match the keys, not the property
 * names. Fields ending in 0 and 1 describe two separate ECG slots: driver count, GTIN, firmware
 * and programmed data. Only slot 0 has a model ID. Keys absent from the JSON leave strings and
 * dictionaries null and flags false.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Syrovio.TFTBackend.DataModel.Data
{
    public class DDProgrammingData
    {
        [JsonProperty("hostid")]
        public string Hostid { get; set; }

        [JsonProperty("companyid")]
        public string CompanyID { get; set; }

        [JsonProperty("tool_name")]
        public string Tool_name { get; set; }

        [JsonProperty("tool_version")]
        public string Tool_version { get; set; }

        [JsonProperty("tool_id")]
        public string Tool_id { get; set; }

        [JsonProperty("created")]
        public string Created { get; set; }

        [JsonProperty("data_version")]
        public string DataVersion { get; set; }

        /// <summary>
        /// The driver counts arrive as strings, so callers must parse them before using them as
        /// numbers.
        /// </summary>
        [JsonProperty("drvcnt0")]
        public string MultiplicityECG0 { get; set; }

        [JsonProperty("drvcnt1")]
        public string MultiplicityECG1 { get; set; }

        [JsonProperty("modelid0")]
        public string ModelID { get; set; }

        [JsonProperty("gtin0")]
        public string GTINECG0 { get; set; }

        [JsonProperty("gtin1")]
        public string GTINECG1 { get; set; }

        [JsonProperty("fw0")]
        public string FirmwareVersionECG0 { get; set; }

        [JsonProperty("fw1")]
        public string FirmwareVersionECG1 { get; set; }

        /// <summary>
        /// Each slot's programmed data is a flat map from string names to string values. It stays
        /// null, not empty, when its key is missing, so check it before iterating.
        /// </summary>
        [JsonProperty("data0")]
        public Dictionary<string, string> ProgrammedDataECG0 { get; set; }

        [JsonProperty("data1")]
        public Dictionary<string, string> ProgrammedDataECG1 { get; set; }

        /// <summary>
        /// These four flags fall back to false when the JSON omits them, so a missing lum_locked
        /// reads as not locked.
        /// </summary>
        [JsonProperty("lum_locked")]
        public bool IsLuminaireLocked { get; set; }

        [JsonProperty("lum_single")]
        public bool IsSingleLuminaire { get; set; }

        [JsonProperty("disable_fam")]
        public bool IsDisableFamilyProgramming { get; set; }

        [JsonProperty("verify")]
        public bool IsVerifyProgramming { get; set; }

        [JsonProperty("programmer_tool")]
        public string ProgrammerTool { get; set; }

        [JsonProperty("programmer_version")]
        public string ProgrammerVersion { get; set; }
        

        private string[] multiplicityValues = new string[2];
        private string[] gtinValues = new string[2];
        private string[] firmwareVersionValues = new string[2];
        private List<Dictionary<string, string>> programDataValues = new List<Dictionary<string, string>>();
    }
}
