/*
 * Defines a compiled-XAML list cell and a code-built row view for settings groups.
 * GroupContentCellView lays out a grid with a red modified marker, a name label, a right-aligned
 * slot for a parameter control, and a description line beneath them. Its bindable properties push
 * each new value straight into those child views through change callbacks. Name and GroupName both
 * drive the same label, so whichever is set last is shown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Common.Controls.Cells {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExpertSettingsListItemView : ViewCell {
		public ExpertSettingsListItemView() {
			// Loads the cell's layout from its compiled XAML.
			InitializeComponent();
		}
	}

	/// <summary>
	/// Content nested inside this view in XAML becomes ParameterView, landing in the right-hand
	/// grid cell rather than replacing the whole grid.
	/// </summary>
	[ContentProperty(nameof(ParameterView))]
	public class GroupContentCellView : ContentView {
		/// <summary>
		/// The callback only toggles the red asterisk; with the default false it stays hidden until
		/// IsModified becomes true.
		/// </summary>
		public static readonly BindableProperty IsModifiedProperty = BindableProperty.Create("IsModified", typeof(bool), typeof(GroupContentCellView), false, BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) => ((GroupContentCellView)bindable)._starView.IsVisible = (bool)newValue);

		public static readonly BindableProperty GroupNameProperty = BindableProperty.Create("GroupName", typeof(string), typeof(GroupContentCellView), "", BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) => {
			// Null is turned into empty text, and empty text hides the label; for example "Pump"
			// is shown, while "" or null hides it.
			if (newValue == null) {
				newValue = string.Empty;
			}

			var groupContentCellView = (GroupContentCellView)bindable;

			groupContentCellView._nameLabel.Text = (string)newValue;
			groupContentCellView._nameLabel.IsVisible = ((string)newValue).Length > 0;
		});

		/// <summary>
		/// Same null-to-empty and hide-when-empty rule, applied to the description row that spans
		/// the name and parameter columns.
		/// </summary>
		public static readonly BindableProperty DescriptionProperty = BindableProperty.Create("Description", typeof(string), typeof(GroupContentCellView), "", BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) => {
			if (newValue == null) {
				newValue = string.Empty;
			}

			var groupContentCellView = (GroupContentCellView)bindable;

			groupContentCellView._descriptionLabel.Text = (string)newValue;
			groupContentCellView._descriptionLabel.IsVisible = ((string)newValue).Length > 0;
		});

		public static readonly BindableProperty NameProperty = BindableProperty.Create("Name", typeof(string), typeof(GroupContentCellView), "", BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
{
	if (newValue == null) {
		newValue = string.Empty;
	}

	var groupContentCellView = (GroupContentCellView)bindable;

	groupContentCellView._nameLabel.Text = (string)newValue;
	groupContentCellView._nameLabel.IsVisible = ((string)newValue).Length > 0;
});

		private readonly Label _descriptionLabel;
		private readonly Label _nameLabel;
		private readonly ContentView _parameterView;
		private readonly Label _starView;

		public GroupContentCellView() {
			// Column 0 is a fixed 10-unit strip for the asterisk; the other two columns split the
			// remaining width equally, and row 1 sizes to the description.
			var grid = new Grid {
				ColumnDefinitions = new ColumnDefinitionCollection {new ColumnDefinition{Width = new GridLength(10, GridUnitType.Absolute)},
					new ColumnDefinition {Width = GridLength.Star},
					new ColumnDefinition {Width = GridLength.Star}
				},
				RowDefinitions = new RowDefinitionCollection {
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition{ Height = GridLength.Auto }
				}
			};

			_starView = new Label {
				Text = "*",
				TextColor = Color.Red,
				IsVisible = false
			};
			grid.Children.Add(_starView, 0, 0);


			_nameLabel = new Label { TextColor = Styles.MainDarkTextColor, FontSize = 15, VerticalOptions = LayoutOptions.Center, LineBreakMode = LineBreakMode.WordWrap };
			grid.Children.Add(_nameLabel, 1, 0);

			_parameterView = new ContentView {
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End,
			};
			grid.Children.Add(_parameterView, 2, 0);

			_descriptionLabel = new Label { TextColor = Styles.SecondaryDarkTextColor, VerticalOptions = LayoutOptions.Center, FontSize = 12,IsVisible=false };
			grid.Children.Add(_descriptionLabel, 1, 1);
			Grid.SetColumnSpan(_descriptionLabel, 2);

			grid.ColumnSpacing = 0;
			grid.RowSpacing = 0;

			Content = grid;
		}

		public View ParameterView {
			get => _parameterView.Content;
			set => _parameterView.Content = value;
		}

		public string Name {
			get => (string)GetValue(NameProperty);
			set => SetValue(NameProperty, value);
		}

		public string GroupName {
			// Unlike the other wrappers this bypasses GroupNameProperty and writes the label
			// directly, so the hide-when-empty rule is not applied; reading returns whatever Name
			// or GroupName last put there.
			get => _nameLabel.Text;
			set => _nameLabel.Text = value;
		}

		public string Description {
			get => (string)GetValue(DescriptionProperty);
			set => SetValue(DescriptionProperty, value);
		}

		public bool IsModified {
			get => (bool)GetValue(IsModifiedProperty);
			set => SetValue(IsModifiedProperty, value);
		}
	}
}
