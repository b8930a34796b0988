namespace Syrovio.T4TField.Maui.Contracts
{
    using Syrovio.TFTBackend.BaseTypes;
    using Syrovio.TFTBackend.ConfigurationService.Contracts;
    using Syrovio.T4TField.Maui.Pages;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides a method to select a configuration from a list with configurations
    /// </summary>
    public interface ISelectConfigurationUiService
    {
        /// <summary>
        /// Method to select a configuration from a list with configurations
        /// </summary>
        /// <param name="vm">The current viewmodel base class from where the method is called</param>
        /// <param name="selector">With which selector should the configurations filter?</param>
        /// <param name="areOnlineServicesOn">Whether the online services may be asked for the configurations</param>
        /// <returns>Returns a configuration object depending of the users choice</returns>
        Task<IConfiguration> SelectConfiguration(BaseViewModel vm, EcgSelector selector, bool areOnlineServicesOn);
    }
}
