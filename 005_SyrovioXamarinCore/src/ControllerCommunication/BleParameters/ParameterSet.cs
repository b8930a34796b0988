using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
    /// <summary>
    /// Represents a collection of parameters in their object form.
    /// </summary>
    [Serializable]
    public abstract class ParameterSet
    {
        /// <summary>
        /// Holds all the parameters in this set.
        /// Implementers should add their own parameters to this collection.
        /// </summary>
        protected readonly IDictionary<String, PcsParameter> Parameters = new Dictionary<String, PcsParameter>();

        /// <summary>
        /// Gets an enumerable for the internal parameter set.
        /// </summary>
        public ICollection<PcsParameter> GetAllParameters()
        {
            return Parameters.Values;
        }

        /// <summary>
        /// Executes async operations to retrieve a parameter's value.
        /// </summary>
        /// <returns>An awaitable task.</returns>
        public async Task ReadAllParametersAsync()
        {
            if (Parameters.Count == 0)
                return;

            foreach (var parameter in Parameters.Values)
            {
                await parameter.GetAsync();
            }
        }

        /// <summary>
        /// Executes async operations to retrieve all parameters in the set.
        /// </summary>
        /// <returns>An awaitable task. For the successful completion of the task true is returned. 
        /// As soon as one of the parameters could not be successfully updated, `false` is returned and the update process is aborted.</returns>
        public async Task<bool> WriteAllParametersAsync()
        {
            if (Parameters.Count == 0)
                return true;

            foreach (var parameter in Parameters.Values)
            {
                if (!await parameter.SetAsync())
                {
                    // abort further updates if one parameter could not be updated
                    return false;
                }
            }

            return true;
        }
    }
}
