/*
 * A ListView subclass whose empty constructor leaves all base behaviour unchanged.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls
{
    public class ExpandableListView : ListView
    {
        public ExpandableListView()
        {
        }
    }
}
