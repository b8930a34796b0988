using Syrovio.T4TField.Maui.Pages.Features.SubFeatures;
using Xunit;

namespace Syrovio.T4TField.Maui.Tests;

/// <summary>
/// A feature popup takes a new value only inside the limits the feature gave it.
/// </summary>
[Collection("app")]
public class FeatureViewModelTests
{
    [Theory]
    [InlineData(9, false)]
    [InlineData(10, true)]
    [InlineData(100, true)]
    [InlineData(101, false)]
    public void TuningValueOutsideItsLimitsCannotBeConfirmed(int value, bool canConfirm)
    {
        var viewModel = new TuningFactorPopupViewModel(null, null);
        viewModel.ApplyPageParameters(new TuningFactorViewModel.SetTuningFactorPopupParameter(true) { Value = 50, MinValue = 10, MaxValue = 100 });

        viewModel.CurrentValue = value;

        Assert.Equal(canConfirm, viewModel.IsButtonEnabled);
    }
}
