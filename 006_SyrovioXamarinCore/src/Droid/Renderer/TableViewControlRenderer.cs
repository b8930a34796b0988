/*
 * Replaces the table view's row adapter so that every TextCell row gets the main dark text color
 * on its label and on a stripe view; other cell types keep the base look.
 */
using Android.Content;
using Android.Views;
using Android.Widget;


using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Syrovio.Xamarin.Core.Droid.Renderer
{
public class TableViewControlRenderer : TableViewRenderer
{
	protected override TableViewModelRenderer GetModelRenderer(Android.Widget.ListView listView, TableView view)
	{
		return new CustomTableViewModelRenderer(Context, listView, view);
	}
}

public class CustomTableViewModelRenderer : TableViewModelRenderer
{
	public CustomTableViewModelRenderer(Context context, Android.Widget.ListView listView, TableView view) : base(context, listView, view)
	{
	}

	public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
	{
		var view = base.GetView(position, convertView, parent);

		// Runs on every row fetch, recycled views included, so the color is kept after scrolling.
		if (GetCellForPosition(position) is TextCell) OverrideCellColor(view, Styles.MainDarkTextColor);
		return view;
	}

	void OverrideCellColor(Android.Views.View view, Color color)
	{
		try
		{
			// Walks the base cell layout by child position to find the label and the stripe; if
			// that layout changes, the cast throws and the failure is logged instead of coloring
			// the row.
			var label = (TextView)((ViewGroup)((ViewGroup)((ViewGroup)view as LinearLayout).GetChildAt(0) as LinearLayout).GetChildAt(1) as LinearLayout).GetChildAt(0);
			var stripe = ((ViewGroup)view as LinearLayout).GetChildAt(1);

			var textColor = color.ToAndroid();

			label.SetTextColor(textColor);
			stripe.SetBackgroundColor(textColor);
		}
		catch (System.Exception ex)
		{
			Track.TrackWarning(ex, GetType().Name);
		}
	}
}
}
