/*
 * A ListView subclass whose constructor adds no behaviour.
 */
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class ExpandableListView : ListView
    {
        public ExpandableListView()
        {
        }
    }
}
