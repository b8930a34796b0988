// Stand-in for MvvmCross (Logging/IMvxLogProvider): hands out named logs.
namespace MvvmCross.Logging
{
    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor<T>();

        IMvxLog GetLogFor(string name);
    }
}
