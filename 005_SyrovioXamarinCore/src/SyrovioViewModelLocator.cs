/*
 * Hands out one shared instance each of AgreementViewModel and UserDetailsViewModel per locator,
 * built on first request, and leaves every other type to the default locator.
 */
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.ViewModels;
using Syrovio.Xamarin.Core.ViewModels.Info;

namespace Syrovio.Xamarin.Core
{
    public class SyrovioViewModelLocator : MvxDefaultViewModelLocator
    {
        /// <summary>
        /// Lazy defers construction through Mvx.IocConstruct until the first request; later loads
        /// reuse that instance but still run its lifecycle with the new parameters and saved state.
        /// </summary>
        private readonly Lazy<AgreementViewModel> _agreementViewModel = CreateLazyInitializer<AgreementViewModel>();
        private readonly Lazy<UserDetailsViewModel> _userDetailsViewModel = CreateLazyInitializer<UserDetailsViewModel>();

        private static Lazy<T> CreateLazyInitializer<T>() => new Lazy<T>(Mvx.IocConstruct<T>);

        public override IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState)
        {
            if (viewModelType == typeof(AgreementViewModel))
            {
                var avm = _agreementViewModel.Value;
                RunViewModelLifecycle(avm, parameterValues, savedState);
                return avm;
            }

            if (viewModelType == typeof(UserDetailsViewModel))
            {
                var cvm = _userDetailsViewModel.Value;
                RunViewModelLifecycle(cvm, parameterValues, savedState);
                return cvm;
            }

            return base.Load(viewModelType, parameterValues, savedState);
        }

        /// <summary>
        /// Reruns the lifecycle on the given instance instead of creating a new one.
        /// </summary>
        public override IMvxViewModel Reload(IMvxViewModel viewModel, IMvxBundle parameterValues, IMvxBundle savedState)
        {
            RunViewModelLifecycle(viewModel, parameterValues, savedState);
            return viewModel;
        }
    }
}
