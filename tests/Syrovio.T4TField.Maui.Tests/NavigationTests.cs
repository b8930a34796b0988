/*
 * Starts a test app whose NavigationService comes from the container and checks two paths. In the
 * first, navigating to a page and confirming it stores a preference, runs the parameter's action
 * and leaves the page. In the second, showing a popup and confirming it hands the changed value
 * back and ends the show task. Each test passes its own registrations to TestApp.Start, which
 * replaces the container and Application.Current.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Pages.Features.SubFeatures;
using Syrovio.T4TField.Maui.Pages.PositionGuide;
using Syrovio.T4TField.Maui.Services;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Xunit;

namespace Syrovio.T4TField.Maui.Tests;

/// <summary>
/// The navigation service builds a page or popup, hands its view model the parameter and shows it.
/// </summary>
[Collection("app")]
public class NavigationTests
{
    [Fact]
    public async Task PageGetsItsParameterAndConfirmRemembersTheChoiceClosesAndRunsTheAction()
    {
        var root = TestApp.Start(services =>
        {
            // The service gets the container and the in-memory preferences; its other constructor
            // arguments are null here.
            services.AddSingleton<INavigationService>(sp => new NavigationService(sp, null, sp.GetRequiredService<IPreferences>(), null, null));
            services.AddTransient<PositioningGuideViewModel>();
        });
        // Resolved through the backend's IoCProvider, which TestApp.Start initialised with this
        // container.
        var navigation = Syrovio.T4TFieldBackend.IoCProvider.Resolve<INavigationService>();
        bool actionRan = false;

        // The Action is the callback that confirming must run; it sets actionRan.
        await navigation.NavigateToPageAsync(typeof(PositioningGuideView), new BTGuidePopupParameter(false) { Action = () => { actionRan = true; return Task.CompletedTask; } });

        // The page must be pushed onto the returned root, with the registered view model as its
        // BindingContext.
        var page = Assert.IsType<PositioningGuideView>(root.CurrentPage);
        var viewModel = Assert.IsType<PositioningGuideViewModel>(page.BindingContext);
        // Turning the switch on before confirming is what should store the preference checked
        // below.
        viewModel.IsSwitchSelected = true;
        viewModel.ConfirmCommand.Execute(null);

        Assert.True(actionRan);
        // The same MemoryPreferences singleton the service wrote to; with default false, a true
        // result means the key was set.
        Assert.True(Syrovio.T4TFieldBackend.IoCProvider.Resolve<IPreferences>().Get(PositioningGuideViewModel.IsPositioningGuidePopupShown, false));
        // After confirming, the page is no longer on top.
        Assert.IsNotType<PositioningGuideView>(root.CurrentPage);
    }

    [Fact]
    public async Task PopupShowsTheParameterValueAndConfirmHandsTheChangedValueBack()
    {
        TestApp.Start(services =>
        {
            // The popup path needs no preferences, so every argument except the container is null.
            services.AddSingleton<INavigationService>(sp => new NavigationService(sp, null, null, null, null));
            services.AddTransient<TuningFactorPopupViewModel>();
        });
        var navigation = Syrovio.T4TFieldBackend.IoCProvider.Resolve<INavigationService>();
        int handedBack = -1;

        // Not awaited: this task ends only when the popup closes.
        var shown = navigation.ShowPopupAsync(typeof(TuningFactorPopupView), new TuningFactorViewModel.SetTuningFactorPopupParameter(true) { Value = 40, MinValue = 10, MaxValue = 100, SetValue = v => handedBack = v });

        // A faulted task means showing failed before the popup opened; the message carries the
        // exception.
        Assert.False(shown.IsFaulted, shown.Exception?.ToString());
        // the popup on the screen, as the host's screen finds it
        var popup = (TuningFactorPopupView)Popup.OpenPopups.Last();
        var viewModel = (TuningFactorPopupViewModel)popup.BindingContext;
        // The view model starts at the parameter's Value, 40; 75 lies within 10–100, so confirming
        // is allowed.
        Assert.Equal(40, viewModel.CurrentValue);
        viewModel.CurrentValue = 75;
        viewModel.ConfirmCommand.Execute(popup);

        // confirming closes the popup, which ends the show
        await shown.WaitAsync(TimeSpan.FromSeconds(10));
        // SetValue was called with the changed value.
        Assert.Equal(75, handedBack);
    }
}
