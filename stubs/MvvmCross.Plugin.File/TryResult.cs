// Stand-in for MvvmCross.Plugin.File (TryResult): the outcome of a file operation and its value.
namespace MvvmCross.Plugin.File
{
    public class TryResult<T>
    {
        public TryResult(bool operationSucceeded, T result)
        {
            OperationSucceeded = operationSucceeded;
            Result = result;
        }

        public bool OperationSucceeded { get; }

        public T Result { get; }
    }

    public static class TryResult
    {
        public static TryResult<T> Create<T>(bool operationSucceeded, T result) => new TryResult<T>(operationSucceeded, result);
    }
}
