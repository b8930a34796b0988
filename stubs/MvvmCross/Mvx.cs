// Stand-in for MvvmCross (Mvx): the static entry to the IoC container.
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        private static IMvxIoCProvider _ioCProvider;

        /// <summary>The app's one container; created on first use.</summary>
        public static IMvxIoCProvider IoCProvider
        {
            get => _ioCProvider ?? (_ioCProvider = new MvxIoCProvider());
            set => _ioCProvider = value;
        }
    }
}
