namespace Syrovio.Bt.Core.ViewModels
{
    public enum ReturnState
    {
        Cancel, // by Cancel button
        Ok, // by Save button (for returning data)
        Save, // by Save button (for save internal data)
        Error, // by Error during handling
        Back // by back button
    }
}
