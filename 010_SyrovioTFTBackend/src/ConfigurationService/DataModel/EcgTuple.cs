namespace Syrovio.TFTBackend.ConfigurationService.DataModel
{
    /// <summary>
    /// A stored device description: its file name, its XML and the picture that goes with it.
    /// </summary>
    public class EcgTuple
    {
        public string FileName { get; set; }

        public string Xml { get; set; }

        public byte[] ThePicture { get; set; }
    }
}
