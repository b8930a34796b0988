/*
 * Table view adapter that, after the base renderer builds a row, recolors a text cell's title and
 * the separator line beneath it with the app's dark text color.
 */
using Android.Content;
using Android.Widget;
using Android.Views;
using Syrovio.Bt.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TextAlignment = Android.Views.TextAlignment;
using View = Android.Views.View;
using ListView = Android.Widget.ListView;

namespace Syrovio.Bt.Core.Droid.Renderer
{
    public class CustomTableViewModelRenderer : TableViewModelRenderer
    {
        public CustomTableViewModelRenderer(Context context, ListView listView, TableView view)
            : base(context, listView, view)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = base.GetView(position, convertView, parent);

            if (GetCellForPosition(position) is TextCell)
            {
                try
                {
                    // Reaches the views by child index: row layout, its first child, that child's
                    // second child, whose first child is the title; the row's second child is the
                    // line.
                    TextView title = ((
                    ((view as LinearLayout)
                     .GetChildAt(0) as LinearLayout)
                     .GetChildAt(1) as LinearLayout)
                     .GetChildAt(0) as TextView);

                    View line = (view as LinearLayout)
                    .GetChildAt(1);

                    Android.Graphics.Color settingsColor = Styles.MainDarkTextColor.ToAndroid();

                    title.SetTextColor(settingsColor);
                    line.SetBackgroundColor(settingsColor);
                }
                catch (System.Exception ex)
                {
                    // If the layout differs, the "as" casts yield null and a call throws; the
                    // warning is tracked and the row is returned unchanged or only partly
                    // recolored.
                    Track.TrackWarning(ex, GetType().Name, "OverrideCellColor");
                }
            }

            return view;
        }
    }

}
