// Stand-in for 003's Android renderers of the entry-like pickers (PercentPickerRenderer, TimePickerEntryRenderer,
// TwPickerRenderer), which the phone's platform hands each such control it shows: the field shows the control's value
// as text, and what the phone's picker dialog would give (a value within the control's bounds, typed in its shown
// form) becomes the control's value. Anything else leaves the value as it was.
using System;
using System.Globalization;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Views.Common.Controls;
using Xamarin.Forms;

namespace FormsHost.Bt
{
    public static class Renderers
    {
        /// <summary>Renders each such picker the application shows from now on.</summary>
        public static void Register(Application app) => app.DescendantAdded += (sender, e) => Attach(e.Element);

        private static void Attach(Element element)
        {
            switch (element)
            {
                case PercentPicker picker:
                    Render(picker,
                        () => picker.IsMinValueShownAsDisabled && picker.Percent == picker.MinValue
                            ? AppResources.PercentPickerDisabled
                            : string.Format("{0,3} %", picker.Percent),
                        text =>
                        {
                            if (int.TryParse(text.Replace("%", string.Empty), out var percent) && percent >= picker.MinValue && percent <= picker.MaxValue)
                                picker.Percent = percent;
                        });
                    return;
                case TimePickerEntry entry:
                    Render(entry,
                        () => entry.Value == TimeSpan.MaxValue ? "\u221e" : entry.Value.ToString("hh\\:mm\\:ss"),
                        text =>
                        {
                            if (text == "\u221e" && entry.WithInfinity)
                                entry.Value = TimeSpan.MaxValue;
                            else if (TimeSpan.TryParseExact(text, "hh\\:mm\\:ss", CultureInfo.InvariantCulture, out var time) && time.TotalSeconds >= entry.MinValueInSeconds)
                                entry.Value = time;
                        });
                    return;
                case TwPicker picker:
                    Render(picker,
                        () => string.Format("{0,4} K", picker.TwValue),
                        text =>
                        {
                            if (int.TryParse(text.Replace("K", string.Empty), out var tw) && tw >= picker.MinValue && tw <= picker.MaxValue
                                && (tw - picker.MinValue) % picker.Step == 0)
                                picker.TwValue = tw;
                        });
                    return;
            }
        }

        /// <summary>The field shows <paramref name="text"/> whenever the control changes; a value typed in is handed to <paramref name="pick"/>.</summary>
        private static void Render(Entry entry, Func<string> text, Action<string> pick)
        {
            void Show() => entry.Text = text();
            entry.Completed += (sender, e) =>
            {
                pick(entry.Text?.Trim() ?? string.Empty);
                Show();
            };
            entry.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != Entry.TextProperty.PropertyName)
                    Show();
            };
            Show();
        }
    }
}
