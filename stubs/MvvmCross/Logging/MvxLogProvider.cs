// Stand-in for MvvmCross (Logging/MvxLogProvider): the default log provider; its logs (MvxLog) write to standard error.
namespace MvvmCross.Logging
{
    public class MvxLogProvider : IMvxLogProvider
    {
        public IMvxLog GetLogFor<T>() => GetLogFor(typeof(T).Name);

        public virtual IMvxLog GetLogFor(string name) => new MvxLog(name);
    }
}
