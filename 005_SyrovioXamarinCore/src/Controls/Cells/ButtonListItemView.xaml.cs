/*
 * Shows a button with an optional description line and a separator under it, as a Grid whose
 * button and description label come from the compiled XAML. Title, Description and ClickCommand
 * are bindable properties. Their change callbacks push each new value into the XAML-defined
 * controls. The separator is built in code after the XAML loads, and HasSeparator reads and writes
 * only its visibility.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Controls.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonListItemView: Grid
    {
        /// <summary>
        /// The callback copies the title into the button text. It runs only when the value changes
        /// from the current one, so a Title left at "" keeps whatever text the XAML gave the
        /// button.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(ButtonListItemView), "",
                                                                                        propertyChanged: (bindable, value, newValue) => (bindable as ButtonListItemView).ActionButton.Text = (string)
                                                                                            newValue);

        /// <summary>
        /// The text and the visibility of the label both follow the value. Null or "" hides the
        /// label, so setting "x" and then "" shows it and then hides it again.
        /// </summary>
        public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(nameof(Description), typeof(string), typeof(ButtonListItemView), "",
                                                                                              propertyChanged: (bindable, value, newValue) =>
                                                                                              {
                                                                                                  var control = bindable as ButtonListItemView;
                                                                                                  var desc = (string)newValue;
                                                                                                  control.DescriptionLabel.Text = desc;
                                                                                                  control.DescriptionLabel.IsVisible = !string.IsNullOrEmpty(desc);
                                                                                              });

        /// <summary>
        /// The command is handed to the button, which invokes it on each tap; setting null detaches
        /// the previous command.
        /// </summary>
        public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create("ClickCommand", typeof(ICommand), typeof(ListItemView), null,
                                                                                               propertyChanged: (bindable, value, newValue) =>
                                                                                               {
                                                                                                   var control = bindable as ButtonListItemView;

                                                                                                   var command = (ICommand)newValue;

                                                                                                   control.ActionButton.Command = command;
                                                                                               });

        public ButtonListItemView()
        {
            // This must run first, because it creates ActionButton and DescriptionLabel, which the
            // property callbacks use.
            InitializeComponent();

            _separatorLine = new BoxView
            {
                BackgroundColor = Color.FromRgb(240, 240, 240),
                HeightRequest = 1
            };
            // Column 0, row 1 places the line in the row under the XAML content, and it is added
            // after the XAML children.
            Children.Add(_separatorLine, 0, 1);
            // The setter uses _separatorLine, so this only works once the field is assigned.
            HasSeparator = true;

            BackgroundColor = Color.White;
        }

        private readonly BoxView _separatorLine;

        /// <summary>
        /// This is a plain CLR property rather than a BindableProperty, so it cannot be the target
        /// of a binding.
        /// </summary>
        public bool HasSeparator
        {
            get => _separatorLine.IsVisible;
            set => _separatorLine.IsVisible = value;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public ICommand ClickCommand
        {
            get => (ICommand)GetValue(ClickCommandProperty);
            set => SetValue(ClickCommandProperty, value);
        }
    }
}
