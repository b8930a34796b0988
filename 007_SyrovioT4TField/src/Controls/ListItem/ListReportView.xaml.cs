/*
 * Shows one report line as two text columns, and the Type property decides whether the row is
 * shaded as a title. Element1Text and Element2Text copy their values into the Elem1 and Elem2
 * labels from the XAML part of the class. The constructor loads that layout, adds a separator and
 * paints the row white on iOS.
 */
using System;
using Syrovio.T4TField.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Controls.ListItem
{
    public partial class ListReportView : Grid
    {
        /// <summary>
        /// Two-way, so a bound source can read the value back; each change is copied into Elem1.
        /// </summary>
        public static readonly BindableProperty Element1TextProperty = BindableProperty.Create(propertyName: "Element1Text",
           returnType: typeof(string),
           declaringType: typeof(ListReportView), "", BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) =>
           {
               var view = (ListReportView)bindable;
               view.Elem1.Text = (string)newValue;
           });




        /// <summary>
        /// Works like Element1Text, but fills Elem2, the second column.
        /// </summary>
        public static readonly BindableProperty Element2TextProperty = BindableProperty.Create(propertyName: "Element2Text",
            returnType: typeof(string),
            declaringType: typeof(ListReportView), "", BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) =>
            {
                var view = (ListReportView)bindable;
                view.Elem2.Text = (string)newValue;
            });

        /// <summary>
        /// The default is KeyValue, so binding KeyValue to a fresh row raises no change callback.
        /// Only Title sets the gray background; any other value leaves the current color as it is.
        /// </summary>
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(propertyName: "Type",
            returnType: typeof(FlatPropertyType),
            declaringType: typeof(ListReportView), FlatPropertyType.KeyValue, BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) =>
            {
                var view = (ListReportView)bindable;
                if (newValue.Equals(FlatPropertyType.Title))
                {
                    view.BackgroundColor = Color.FromHex("#cccccc");
                }
            });

        public string Element1Text
        {
            get => (string)GetValue(Element1TextProperty);
            set => SetValue(Element1TextProperty, value);
        }

        public string Element2Text
        {
            get => (string)GetValue(Element2TextProperty);
            set => SetValue(Element2TextProperty, value);
        }

        public FlatPropertyType Type
        {
            get => (FlatPropertyType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }


        /// <summary>
        /// Created in the constructor and reached only through HasSeparator.
        /// </summary>
        private BoxView _separatorLine;

        public ListReportView()
        {
            InitializeComponent();
            // The separator goes in grid row 1, column 0, spans both columns and starts visible.
            _separatorLine = new BoxView { BackgroundColor = Color.FromRgb(240, 240, 240), HeightRequest = 1 };
            Children.Add(_separatorLine, 0, 1);
            _separatorLine.SetValue(Grid.ColumnSpanProperty, 2);
            HasSeparator = true;


            // On iOS the background starts white; a later change of Type to Title replaces it with
            // gray.
            if (Device.RuntimePlatform == Device.iOS)
            {
                BackgroundColor = Color.White;
            }
        }

        /// <summary>
        /// Hides or shows the separator without removing it from the grid.
        /// </summary>
        public bool HasSeparator
        {
            get { return _separatorLine.IsVisible; }
            set { _separatorLine.IsVisible = value; }
        
        }
    }
}
