using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
    /// <summary>
    /// Represents a PCS parameter.
    /// </summary>
    public class PcsParameter<TValue> : PcsParameter
    {
        public PcsParameter(ParameterMetaData parameterMetaData, IPcsParameterHandler parameterHandler, TValue value) : 
            base(parameterMetaData, parameterHandler, value)
        {
        }

        /// <summary>
        /// Gets or sets the parameter value.
        /// </summary>
        public TValue Value
        {
            get { return GetValue<TValue>(); }
            set { base.SetValue(value); }
        }

        /// <summary>
        /// Returns whether this PcsParmeter instance and the parameter have the same Value.
        /// </summary>
        /// <param name="obj">The parameter to compare to this instance.</param>
        /// <returns>true if obj has the same value as this instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((PcsParameter<TValue>)obj);
        }

        private bool Equals(PcsParameter<TValue> other)
        {
            return Value.Equals(other.Value);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Executes asynchronous operations to retrieve the parameter's value.
        /// </summary>
        /// <param name="forceUpdate">Forces the framework to ignore cached parameter values.</param>
        /// <returns>An awaitable task.</returns>
        public Task<TValue> GetAsync(bool forceUpdate = false)
        {
            return ParameterHandler.GetAsync<TValue>(this, forceUpdate);
        }

        /// <summary>
        /// Executes asynchronous operations to set the parameter's value.
        /// </summary>
        /// <param name="value">Value to set.</param>
        /// <returns>An awaitable task.</returns>
        public Task<bool> SetAsync(TValue value)
        {
            return ParameterHandler.SetAsync<TValue>(this, value);
        }
    }
}
