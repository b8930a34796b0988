namespace Syrovio.TFTBackend.BaseTypes
{
    /// <summary>
    /// Why a device is refused, as the error code of the exception that tells it: the device is not one the app can
    /// handle (-11, as DeviceNotSupportedException), or the programming options or passwords do not allow the
    /// programming (-13).
    /// </summary>
    public enum ValidationResult
    {
        NotProductedBySyrovio = -11,
        ProductTypeMismatch = -13
    }
}
