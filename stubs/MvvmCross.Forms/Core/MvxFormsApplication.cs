// Stand-in for MvvmCross.Forms (Core/MvxFormsApplication): the Xamarin.Forms application of an MvvmCross app.
using Xamarin.Forms;

namespace MvvmCross.Forms.Core
{
    public class MvxFormsApplication : Application
    {
    }
}
