/*
 * Builds the available-controller list page and ties the connection status indicator's
 * working-progress state to the binding context's IsScanning value.
 */
using Xamarin.Forms;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels;
using MvvmCross.Core.ViewModels;
using Syrovio.Xamarin.Core.Views.Common;
using Syrovio.Xamarin.Core.Controls;
using Syrovio.Xamarin.Core.Converters;

namespace Syrovio.Xamarin.Core.Views
{
	public partial class AvailableControllerListView : BaseView
	{
		public AvailableControllerListView ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Creates connection status indicator instance
		/// </summary>
		/// <returns>The connection status indicator.</returns>
		protected override ConnectionStatusIndicator CreateConnectionStatusIndicator ()
		{
			ConnectionStatusIndicator connectionStatusIndicator = base.CreateConnectionStatusIndicator ();
			// The binding has no explicit source, so it reads IsScanning from the indicator's
			// BindingContext, whether inherited or set.
			connectionStatusIndicator.SetBinding (ConnectionStatusIndicator.WorkingProgressProperty, new Binding ("IsScanning"));
			return connectionStatusIndicator;
		}
	}
}
