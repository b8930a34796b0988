using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.Controllers;
using Prism.Mvvm;

namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration
{
    public class ConfigInfo
    {
        public ConfigInfo(string name, string description, IParameterFactory parameterFactory)
        {
            Name = parameterFactory.CreateParameter<string>(ConfigurationInfoPropertyIds.Name, name);
            Description = parameterFactory.CreateParameter<string>(ConfigurationInfoPropertyIds.Description, description);
            ParameterFactory = parameterFactory;
        }

        public PcsParameter<string> Name { get; }

        public PcsParameter<string> Description { get; }

        private IParameterFactory ParameterFactory { get; }

        public ConfigInfo Clone()
        {
            return new ConfigInfo(Name.Value, Description.Value, ParameterFactory);
        }

        public override bool Equals(object obj)
        {
            var info = obj as ConfigInfo;
            return info != null && Name.Value == info.Name.Value && Description.Value == info.Description.Value;
        }

        protected bool Equals(ConfigInfo other)
        {
            return Equals(Name, other.Name) && Equals(Description, other.Description);
        }

        public override int GetHashCode()
        {
            return ((Name?.GetHashCode() ?? 0) * 397) ^ (Description?.GetHashCode() ?? 0);
        }
    }

    /// <summary>
    /// Marks a parameter of a controller config as property to read or write for a SENSOR SWITCH ONLY 
    /// </summary>
    public class EsmsAttribute : System.Attribute
    {
    }

    /// <summary>
    /// Marks a parameter of a controller config as property to read or write for a DALI ONLY 
    /// </summary>
    public class EsmdAttribute : System.Attribute
    {
    }
}
