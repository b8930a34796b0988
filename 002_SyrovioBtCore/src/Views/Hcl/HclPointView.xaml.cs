/*
 * Displays one point as a Grid of child elements declared in XAML. It exposes bindable properties,
 * and their change callbacks copy each new value into a named child: the text into HclPointValue,
 * the light level into HclPointLightBall's image, and the colour into HclPointTwBall. The edit
 * command and its parameter are only stored for the XAML to bind to. Every property defaults to
 * two-way binding.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Hcl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HclPointView : Grid
    {
        /// <summary>
        /// The callback copies the string straight into HclPointValue.Text, so a null value leaves
        /// the label empty.
        /// </summary>
        public static readonly BindableProperty PointValueProperty = BindableProperty.Create("PointValue", typeof(string), typeof(HclPointView), "", BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            ((HclPointView)bindable).HclPointValue.Text = (string)newValue;
        });

        /// <summary>
        /// Change callbacks run only when the value changes, so the default 255 is never converted;
        /// the first image comes from the XAML until LightLevel gets a different value.
        /// </summary>
        public static readonly BindableProperty LightLevelProperty = BindableProperty.Create("LightLevel", typeof(int), typeof(HclPointView), 255, BindingMode.TwoWay, null, LightLevelPropertyChanged);

        public static readonly BindableProperty TwColorProperty = BindableProperty.Create("TwColor", typeof(Color), typeof(HclPointView), Color.Transparent, BindingMode.TwoWay, null, TwColorPropertyChanged);

        /// <summary>
        /// Has no change callback; a command bound here is held for the XAML to wire to its edit
        /// gesture.
        /// </summary>
        public static readonly BindableProperty PointEditCommandProperty = BindableProperty.Create("PointEditCommand", typeof(ICommand), typeof(HclPointView), null, BindingMode.TwoWay);

        public static readonly BindableProperty PointEditCommandParameterProperty = BindableProperty.Create("PointEditCommandParameter", typeof(object), typeof(HclPointView), null, BindingMode.TwoWay);

        public HclPointView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The converter's result must be a string. It is cast to string and then implicitly
        /// converted to an ImageSource; any other result type throws InvalidCastException.
        /// </summary>
        private static void LightLevelPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((HclPointView)bindable).HclPointLightBall.Source = (ImageSource)(string)new Converters.LightLevelToImageConverter().Convert((int)newvalue, null, null, null);
        }

        private static void TwColorPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((HclPointView)bindable).HclPointTwBall.Color = (Color)newvalue;
        }

        public string PointValue
        {
            get { return (string)GetValue(HclPointView.PointValueProperty); }
            set { SetValue(HclPointView.PointValueProperty, value); }
        }

        public Color TwColor
        {
            get { return (Color)GetValue(HclPointView.TwColorProperty); }
            set { SetValue(HclPointView.TwColorProperty, value); }
        }

        public int LightLevel
        {
            get { return (int)GetValue(HclPointView.LightLevelProperty); }
            set { SetValue(HclPointView.LightLevelProperty, value); }
        }

        public ICommand PointEditCommand
        {
            get { return (ICommand)GetValue(HclPointView.PointEditCommandProperty); }
            set { SetValue(HclPointView.PointEditCommandProperty, value); }
        }

        public object PointEditCommandParameter
        {
            get { return GetValue(HclPointView.PointEditCommandParameterProperty); }
            set { SetValue(HclPointView.PointEditCommandParameterProperty, value); }
        }
    }
}
