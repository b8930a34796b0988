/*
 * Lays out one purchasable product row. Name, Description and PurchaseText copy each new value
 * straight into NameLabel, DescriptionLabel and PurchaseButton, which the XAML part of the class
 * declares. PurchaseCommand is only stored for bindings to read. The constructor loads that
 * layout, then appends a thin separator line whose visibility HasSeparator exposes. On iOS the row
 * is painted white.
 */
using MvvmCross.Commands;
using Syrovio.TFTBackend.InAppPurchaseService.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Controls.ListItem
{
    public partial class ListPurchaseView : Grid
    {

        /// <summary>
        /// Holds the command that takes a BillingProduct; changing it updates no child control.
        /// </summary>
        public static readonly BindableProperty PurchaseCommandProperty = BindableProperty.Create(propertyName: "PurchaseCommand",
           returnType: typeof(IMvxCommand<BillingProduct>),
           declaringType: typeof(ListPurchaseView), null, BindingMode.OneWay, propertyChanged: (bindable, value, newValue) =>
           {
               var view = (ListPurchaseView)bindable;
           });


        public IMvxCommand<BillingProduct> PurchaseCommand
        {
            get => (IMvxCommand<BillingProduct>)GetValue(PurchaseCommandProperty);
            set => SetValue(PurchaseCommandProperty, value);
        }

        /// <summary>
        /// The default is the empty string, so the label stays blank until a value is bound; each
        /// change copies the text into NameLabel.
        /// </summary>
        public static readonly BindableProperty NameProperty = BindableProperty.Create(propertyName: "Name",
           returnType: typeof(string),
           declaringType: typeof(ListPurchaseView), "", BindingMode.OneWay, propertyChanged: (bindable, value, newValue) =>
           {
               var view = (ListPurchaseView)bindable;
               view.NameLabel.Text = (string)newValue;
           });


        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }



        /// <summary>
        /// A null or empty description hides DescriptionLabel. A non-empty one shows it and also
        /// sets NameLabel's grid row span to 1.
        /// </summary>
        public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(propertyName: "Description",
         returnType: typeof(string),
         declaringType: typeof(ListPurchaseView), "", BindingMode.OneWay, propertyChanged: (bindable, value, newValue) =>
         {
             var view = (ListPurchaseView)bindable;
             var description = (string)newValue;

             view.DescriptionLabel.Text = description;
             view.DescriptionLabel.IsVisible = !string.IsNullOrEmpty(description);
             if (!string.IsNullOrEmpty(description))
             {
                 view.NameLabel.SetValue(Grid.RowSpanProperty, 1);
             }
         });


        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }


        /// <summary>
        /// Each change becomes the purchase button's caption.
        /// </summary>
        public static readonly BindableProperty PurchaseTextProperty = BindableProperty.Create(propertyName: "PurchaseText",
         returnType: typeof(string),
         declaringType: typeof(ListPurchaseView), "", BindingMode.OneWay, propertyChanged: (bindable, value, newValue) =>
         {
             var view = (ListPurchaseView)bindable;
             view.PurchaseButton.Text = (string)newValue;
         });


        public string PurchaseText
        {
            get => (string)GetValue(PurchaseTextProperty);
            set => SetValue(PurchaseTextProperty, value);
        }


        /// <summary>
        /// HasSeparator reads and writes this field directly, so it relies on the constructor
        /// having created it.
        /// </summary>
        private BoxView _separatorLine;

        public ListPurchaseView()
        {

            InitializeComponent();

            // InitializeComponent runs first so the XAML children exist. The separator is a light
            // gray BoxView, 1 unit high, placed at column 0, row 10 and spanning two columns, and
            // it starts visible.
            _separatorLine = new BoxView { BackgroundColor = Color.FromRgb(240, 240, 240), HeightRequest = 1 };
            Children.Add(_separatorLine, 0, 10);
            _separatorLine.SetValue(Grid.ColumnSpanProperty, 2);
            HasSeparator = true;


            // iOS rows get an explicit white background; other platforms keep the default.
            if (Device.RuntimePlatform == Device.iOS)
            {
                BackgroundColor = Color.White;
            }


        }

        /// <summary>
        /// Maps straight onto the separator's IsVisible, so turning it off hides the line without
        /// removing it from the grid.
        /// </summary>
        public bool HasSeparator
        {
            get { return _separatorLine.IsVisible; }
            set { _separatorLine.IsVisible = value; }

        }
    }
}
