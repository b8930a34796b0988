/*
 * The tabbed page the app's tabbed screens derive from: a tabbed page bound to a view model.
 */
using MvvmCross.Forms.Views;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class ExTabbedPage : MvxTabbedPage
    {
    }
}
