namespace Syrovio.T4TField.Maui.Utils;

/// <summary>
/// What is wrong with a time of an astro-based schedule (ErrorValidationValue.ErrorId): the
/// switch-off time and the midnight time against the switch-on, dim and dawn times.
/// </summary>
public enum ErrorValidationType
{
    ErrorFeaturesUIOffSwitchOk = 0,
    ErrorFeaturesUIOffSwitchAfterMidnight,
    ErrorFeaturesUIOffSwitchAfterOn,
    ErrorFeaturesUIOffSwitchBeforeOn,
    ErrorFeaturesUIOffSwitchBeforeDim1,
    ErrorFeaturesUIOffSwitchAfterDim1,
    ErrorFeaturesUIMidnightSwitchBeforeOn,
    ErrorFeaturesUIMidnightSwitchBeforeDimDawn,
    ErrorFeaturesUIMidnightSwitchAfterDimDawn
}
