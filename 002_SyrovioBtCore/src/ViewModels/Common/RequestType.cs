namespace Syrovio.Bt.Core.ViewModels.Common
{
    public enum RequestType
    {
        Root,      //Replaces the current root
        Modal,     //Modal behaviour from current root
        Clean,     //Replaces all pages 
        None,      //Does nothing
        PreAppStart,
        MasterDetail
    }
}
