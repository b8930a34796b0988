namespace Syrovio.Bt.Core.Contracts
{
    public interface IVMParametersService<T>
    {
        /// <summary>
        /// This method saves the parameters that are passed to be
        /// sent to a child view model.
        /// </summary>
        /// <param name="parameters">Parameters that child view model needs</param>
        void StoreParameters(T parameters);

        /// <summary>
        /// This method will return the parameters of a generic type that are passed
        /// from the parent view model. After they are retreived they are removed from the
        /// pool.
        /// So this method can be called only once by the destination view model.
        /// </summary>
        T GetParameters();
    }
}
