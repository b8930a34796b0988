namespace Syrovio.T4TField.Maui.Common.Behavior
{
    /// <summary>
    /// Keeps an entry of a service code to digits, at most MaxLength of them and at most MaxValue:
    /// a text that breaks a rule is turned back to the last good one.
    /// </summary>
    public class EntryServiceCodeValidatorBehavior : Behavior<Entry>
    {
        public int MaxLength { get; set; } = 3;

        public int MaxValue { get; set; } = 255;

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue ?? string.Empty;
            if (text.Length == 0)
            {
                return;
            }

            bool valid = text.Length <= MaxLength && text.All(char.IsDigit) && int.Parse(text) <= MaxValue;
            if (!valid)
            {
                ((Entry)sender).Text = e.OldTextValue;
            }
        }
    }
}
