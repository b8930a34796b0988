/*
 * A Grid-based collapsible information cell: a tappable title row shows or hides a description
 * label, and an optional extra button appears once a command is bound. Each bindable property's
 * change callback writes the new value straight into a named child control, so bindings reach the
 * controls without further wiring. The constructor hides the button and the description after
 * InitializeComponent creates those children. A bound OpenDescriptionOnStart value or a tap can
 * then reveal the description.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Syrovio.Bt.Core.Views.Common.Controls.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InformationView : Grid
    {
        /// <summary>
        /// The callback runs only when the value changes, so the default false keeps the hidden
        /// state the constructor sets. Taps change the label's visibility without writing back
        /// here, so after a tap the property and the label can disagree.
        /// </summary>
        public static readonly BindableProperty OpenDescriptionOnStartProperty =
            BindableProperty.Create("OpenDescriptionOnStart", typeof(bool), typeof(InformationView), false,BindingMode.TwoWay,
                propertyChanged: (bindable, value, newValue) =>
                    ((InformationView) bindable).DescriptionLabel.IsVisible = (bool)newValue);

        public bool OpenDescriptionOnStart
        {
            get => (bool) GetValue(OpenDescriptionOnStartProperty);
            set => SetValue(OpenDescriptionOnStartProperty, value);
        }

	    public static readonly BindableProperty TitleProperty =
	        BindableProperty.Create("Title", typeof(string), typeof(InformationView), "", BindingMode.TwoWay,
	            propertyChanged: (bindable, value, newValue) => ((InformationView) bindable).TitleLabel.Text = (string) newValue);

	    public string Title
	    {
	        get => (string) GetValue(TitleProperty);
	        set => SetValue(TitleProperty, value);
	    }

        public static readonly BindableProperty DescriptionProperty =
            BindableProperty.Create("Description", typeof(string), typeof(InformationView), "", BindingMode.TwoWay,
                propertyChanged: (bindable, value, newValue) => ((InformationView) bindable).DescriptionLabel.Text = (string) newValue);

        public string Description
        {
            get => (string) GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        /// <summary>
        /// The string is assigned to Image.Source through Xamarin.Forms' implicit conversion from
        /// string to ImageSource.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create("ImageSource", typeof(string), typeof(InformationView), "", BindingMode.TwoWay,
                propertyChanged: (bindable, value, newValue) =>
                    ((InformationView) bindable).ImageCtrl.Source = (string) newValue);

        public string ImageSource
        {
            get => (string) GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// Any change of this property sets the button visible, including a change back to null.
        /// Nothing in this class hides the button again.
        /// </summary>
        public static readonly BindableProperty ShowMoreButtonCommandProperty =
            BindableProperty.Create("ShowMoreButtonCommand", typeof(ICommand), typeof(InformationView), null, BindingMode.TwoWay,
                propertyChanged: (bindable, value, newValue) =>
                {
                    var instance = (InformationView)bindable;
                    var command = (ICommand)newValue;
                    instance.ShowMoreButton.Command = command;
                    instance.ShowMoreButton.IsVisible = true;
                });

        public ICommand ShowMoreButtonCommand
        {
            get => (ICommand) GetValue(ShowMoreButtonCommandProperty);
            set => SetValue(ShowMoreButtonCommandProperty, value);
        }

        public static readonly BindableProperty ShowMoreButtonTextProperty =
            BindableProperty.Create("ShowMoreButtonText", typeof(string), typeof(InformationView), "", BindingMode.TwoWay,
                propertyChanged: (bindable, value, newValue) =>
                    ((InformationView)bindable).ShowMoreButton.Text = (string)newValue);

        public string ShowMoreButtonText
        {
            get => (string) GetValue(ShowMoreButtonTextProperty);
            set => SetValue(ShowMoreButtonTextProperty, value);
        }

        public InformationView()
        {
            InitializeComponent();
            // These run after InitializeComponent, so they override whatever visibility the XAML
            // gives these controls.
            ShowMoreButton.IsVisible = false;
            DescriptionLabel.IsVisible = false;

            // Only the title stack gets the recognizer, so taps on the description or the button
            // do not toggle anything.
            var tgr = new TapGestureRecognizer();
            tgr.Tapped += TapGestureRecognizer_Tapped;
            TitleStackLayout.GestureRecognizers.Add(tgr);
        }

        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // This flips the current state, so it works from the hidden default and after
            // OpenDescriptionOnStart has shown the label.
            DescriptionLabel.IsVisible = !DescriptionLabel.IsVisible;
        }
	}
}
