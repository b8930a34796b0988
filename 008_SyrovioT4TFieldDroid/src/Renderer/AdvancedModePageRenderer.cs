/*
 * A Xamarin.Forms page renderer that, when its page is a SelectableView in advanced mode, clears
 * the activity toolbar's title and adds a spinner of features and a switch tied to the selected
 * feature. The page supplies the mode flag, the ObservableCollection of FeatureInfoButton items
 * and the selected FeatureType each time the element changes. Picking a different feature in the
 * spinner runs that item's OnClickButton command. Toggling the switch writes IsSelected on the
 * current feature, which is looked up once and cached. When disposed in advanced mode, it removes
 * all views from the toolbar.
 */
using Android.Widget;

namespace Syrovio.T4TField.Droid.Renderer
{
    using Android.Views;
    using AndroidX.AppCompat.Widget;
    using Syrovio.T4TField.Droid.Adapter;
    using Syrovio.T4TField.ViewModels;
    using Syrovio.T4TField.Views;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Xamarin.Forms.Platform.Android;
    using static Android.Widget.CompoundButton;
        
    /// <summary>
    /// Manual adapter renderer for the List of T4T features on the HomeView.
    /// </summary>
    class AdvancedModePageRenderer : PageRenderer
    {
        private Spinner SelectFeaturesSpinner;
        public ObservableCollection<FeatureInfoButton> ListOfFeatures { get; private set; }
        private Syrovio.TFTBackend.DataModel.Feature.Contracts.FeatureType SelectedFeaturesType { get; set; }
        private FeatureInfoButton CurrentFeature { get; set; }
        private bool IsAdvancedMode { get; set; }
        public AdvancedModePageRenderer(Android.Content.Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Page> e)
        {
            base.OnElementChanged(e);
            AddCustomElemInToolBar();
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // RemoveAllViews clears every child of the toolbar, not only the layout added here.
            if (IsAdvancedMode)
            {
                GetToolbar()?.RemoveAllViews();
            }
        }

        private static AndroidX.AppCompat.Widget.Toolbar GetToolbar()
        {
            // Finds the toolbar by id in the current activity; the result is null when there is no
            // activity or it is not a MainActivity.
            var currentActivity = Plugin.CurrentActivity.CrossCurrentActivity.Current?.Activity as MainActivity;
            return currentActivity?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.ToolBar);

        }
        private void AddCustomElemInToolBar()
        {
            if (MainActivity.ToolBar == null) return;
            if (Element == null) return;

            // The .Value calls throw InvalidOperationException unless Element is a SelectableView,
            // because the null-conditional yields null otherwise.
            IsAdvancedMode = ((Element as SelectableView)?.IsAdvancedMode).Value;
            ListOfFeatures = (Element as SelectableView)?.ListOfFeatures;
            SelectedFeaturesType = ((Element as SelectableView)?.SelectedFeature).Value;
            if (IsAdvancedMode)
            {

                RelativeLayout toolbarLayout = new RelativeLayout(Context);
                SwitchCompat _switch = new SwitchCompat(Context);


                //params for the switch
                RelativeLayout.LayoutParams param = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
                // Pins the switch to the right edge; the spinner is added first with no rules and
                // so sits at the left.
                param.AddRule(LayoutRules.AlignParentRight);
                _switch.LayoutParameters = param;
                // The switch starts from the current feature's IsSelected, and changes flow back
                // through selectionChange.
                _switch.Checked = getCurrentFeatures().IsSelected;
                _switch.CheckedChange -= selectionChange;
                _switch.CheckedChange += selectionChange;

                //spinner dropdown
                SelectFeaturesSpinner = new Spinner(Context);
                SelectFeaturesSpinner.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
                var Adapter = new FeatureAdapter((Plugin.CurrentActivity.CrossCurrentActivity.Current?.Activity as MainActivity), ListOfFeatures);
                SelectFeaturesSpinner.Adapter = Adapter;
                // The initial position is set before subscribing, but Spinner may still raise
                // ItemSelected for it after layout; itemClick ignores the feature that is already
                // selected.
                SelectFeaturesSpinner.SetSelection(getSelectedPositions());
                SelectFeaturesSpinner.ItemSelected -= itemClick;
                SelectFeaturesSpinner.ItemSelected += itemClick;
                //adding components in layout

                toolbarLayout.AddView(SelectFeaturesSpinner);
                toolbarLayout.AddView(_switch);
                toolbarLayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

                //main toolbar with adding custom layout and title
                GetToolbar().Title = string.Empty;
                // The title is cleared so the added layout, which is sized to match the toolbar,
                // stands in its place.
                GetToolbar().AddView(toolbarLayout);

            }
        }
        private void selectionChange(object sender, CheckedChangeEventArgs e)
        {
            UpdateSelectedFeature(e.IsChecked);
        }
        /// <summary>
        /// Update the selection of the button
        /// </summary>
        /// <param name="IsChecked"></param>
        private void UpdateSelectedFeature(bool IsChecked)
        {
            getCurrentFeatures().IsSelected = IsChecked;
        }

        /// <summary>
        /// Click option to update the selected features the button list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void itemClick(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            FeatureInfoButton selelctedItem = ((FeatureAdapter)SelectFeaturesSpinner.Adapter)[e.Position];

            // Running the command only for a different type keeps reselection, including the
            // initial selection event, from triggering the current feature again.
            if (selelctedItem.FeatureInfo.FeatureType != SelectedFeaturesType)
            {
                selelctedItem.OnClickButton.Execute(null);
            }

        }       
        /// <summary>
        /// Set Position in the List of features
        /// </summary>
        /// <returns></returns>
        private int getSelectedPositions()
        {
            var currentItem = getCurrentFeatures();
            // Finds the cached feature in the list; IndexOf returns -1 if the list no longer
            // contains it.
            return (int)ListOfFeatures.IndexOf(currentItem);
        }
        private FeatureInfoButton getCurrentFeatures()
        {
            if(CurrentFeature is null)
            {
                // Cached on the first call and reused for the renderer's lifetime, even if
                // SelectedFeaturesType changes later; First() throws InvalidOperationException
                // when no feature matches.
                CurrentFeature = ListOfFeatures.Where(x => x.FeatureInfo.FeatureType == SelectedFeaturesType).First();
            }
            return CurrentFeature;
        }
    }
}
