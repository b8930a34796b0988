/*
 * Request payload carrying mode, tool name, tool version and host ID under the JsonProperty keys.
 */
using Newtonsoft.Json;

namespace Syrovio.TFTBackend.DataModel.Data
{
    public class DDUserData 
    {
        /// <summary>
        /// This constructor is the only place the values are set, because every setter is private.
        /// </summary>
        public DDUserData(int mode, string toolName, string toolVersion, string hostID)
        {
            Mode = mode;
            Tool_version = toolVersion;
            Tool_name = toolName;
            Hostid = hostID;
        }

        [JsonProperty("mode")]
        public int Mode { get; private set; }

        [JsonProperty("tool_name")]
        public string Tool_name { get; private set; }

        [JsonProperty("tool_version")]
        public string Tool_version { get; private set; }

        [JsonProperty("hostid")]
        public string Hostid { get; private set; }
    }
}
