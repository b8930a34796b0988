/*
 * Adds a typed Value to the base PcsParameter and routes reads and writes to the parameter
 * handler, passing itself along with the value. Equality and hashing go by the current Value.
 */
using System;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    public class PcsParameter<TValue> : PcsParameter
    {
        public PcsParameter(ParameterMetaData parameterMetaData, IPcsParameterHandler parameterHandler, TValue value)
            : base(parameterMetaData, parameterHandler, value)
        {
        }

        public TValue Value
        {
            get { return GetValue<TValue>(); }
            set { SetValue(value); }
        }


        /// <summary>
        /// Two parameters are equal only when their runtime types match exactly and object.Equals
        /// holds for their Values; metadata is not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return Equals((PcsParameter<TValue>)obj);
        }


        private bool Equals(PcsParameter<TValue> other)
        {
            return object.Equals(Value, other.Value);
        }


        /// <summary>
        /// Consistent with Equals: a null Value hashes to 0, and the hash changes whenever Value
        /// changes.
        /// </summary>
        public override int GetHashCode()
        {
            return Value?.GetHashCode() ?? 0;
        }

        public Task<(bool success, TValue value)> GetAsync(bool forceUpdate=false)
        {
            return ParameterHandler.GetAsync<TValue>(this,forceUpdate);
        }

        public Task<bool> SetAsync(TValue value)
        {
            return ParameterHandler.SetAsync<TValue>(this, value);
        }

        /// <summary>
        /// The flag is set before the handler call and is not reset in this class, so it remains
        /// set on this instance afterwards.
        /// </summary>
        public Task<bool> SetAsyncWithoutResponse(TValue value)
        {
            this.WithoutResponse = true;
            return ParameterHandler.SetAsync<TValue>(this, value);
        }
        
    }
}
