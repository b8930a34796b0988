/*
 * An entry cell whose label shows invalid input: it turns maroon and gets a trailing asterisk. The
 * Valid property's changed callback calls UpdateColor with the new value. Valid starts true, and
 * the callback fires only on real changes, so the valid and invalid calls come in pairs.
 */
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class ValidatableEntryCell : Xamarin.Forms.EntryCell
    {
        private readonly Color _originalLabelColor;

        public ValidatableEntryCell()
        {
            LabelColor = Styles.MainDarkTextColor;
            // Kept in a separate field, so becoming valid always restores this colour, even if
            // LabelColor was set to something else later.
            _originalLabelColor = Styles.MainDarkTextColor;
        }

        public bool Valid
        {
            get => (bool)GetValue(ValidProperty);
            set => SetValue(ValidProperty, value);
        }

        /// <summary>
        /// The valid branch drops the label's last character only when it is an asterisk, so a
        /// label set while invalid keeps its own text. For example, "Name" becomes "Name*" when
        /// invalid and "Name" again when valid.
        /// </summary>
        public void UpdateColor(bool value)
        {
            LabelColor = value ? _originalLabelColor : Color.Maroon;
            Label = value ? (Label.EndsWith("*") ? Label.Substring(0, Label.Length - 1) : Label) : $"{Label}*";
        }

        public static readonly BindableProperty ValidProperty = BindableProperty.Create(
            "Valid", typeof(bool), typeof(ValidatableEntryCell), true,
            BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
                (bindable as ValidatableEntryCell)?.UpdateColor((bool)newValue));
    }
}
