// Stand-in for MR.Gestures (Image): a Xamarin.Forms Image that takes gestures from the platform's touch renderer
// (not here); its users handle none of them.
namespace MR.Gestures
{
    public class Image : Xamarin.Forms.Image
    {
    }
}
