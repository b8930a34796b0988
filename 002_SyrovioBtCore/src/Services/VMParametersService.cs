/*
 * Holds one in-memory value of T per instance, kept until replaced. Before the first
 * StoreParameters call, GetParameters returns default(T).
 */
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Services
{
    public class VMParametersService<T> : IVMParametersService<T>
    {
        private T _parameters;

        public T GetParameters()
        {
            return _parameters;
        }

        public void StoreParameters(T parameters)
        {
            _parameters = parameters;
        }
    }
}
