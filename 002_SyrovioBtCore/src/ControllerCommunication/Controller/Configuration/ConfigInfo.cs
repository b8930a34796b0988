/*
 * Holds a configuration's name and description as two string parameters from the factory, and
 * compares instances by those string values.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;

namespace Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration
{
    public class ConfigInfo
    {
        public ConfigInfo(string name, string description, IParameterFactory parameterFactory)
        {
            Name = parameterFactory.CreateParameter(ConfigurationInfoPropertyIds.Name, name);
            Description = parameterFactory.CreateParameter(ConfigurationInfoPropertyIds.Description, description);

            ParameterFactory = parameterFactory;
        }

        public PcsParameter<string> Name { get; }

        public PcsParameter<string> Description { get; }

        private IParameterFactory ParameterFactory { get; }

        /// <summary>
        /// Calls the same factory again with the current values instead of sharing these parameter
        /// objects.
        /// </summary>
        public ConfigInfo Clone()
        {
            return new ConfigInfo(Name.Value, Description.Value, ParameterFactory);
        }

        public override bool Equals(object obj)
        {
            // Matches when both Name and Description values are equal strings; null or any other
            // type gives false.
            if (obj is ConfigInfo other)
            {
                return Name.Value == other.Name.Value && Description.Value == other.Description.Value;
            }

            return false;
        }

        protected bool Equals(ConfigInfo other)
        {
            return Equals(Name, other.Name) && Equals(Description, other.Description);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Name's hash times 397, XORed with Description's hash, with a null parameter
                // counting as 0; unchecked lets the multiplication wrap on overflow.
                return ((Name?.GetHashCode() ?? 0) * 397) ^ (Description?.GetHashCode() ?? 0);
            }
        }
    }

    public class EsmsAttribute : Attribute { }
    public class EsmdAttribute : Attribute { }
}
