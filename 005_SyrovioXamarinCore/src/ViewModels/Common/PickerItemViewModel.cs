/*
 * Wraps any value for a picker, displaying the supplied text or, when that text is null, the
 * value's own ToString.
 */
namespace Syrovio.Xamarin.Core.ViewModels.Common
{
    public class PickerItemViewModel
    {
        private readonly string _stringRepresentation;

        public PickerItemViewModel(object data, string stringRepresentation)
        {
            _stringRepresentation = stringRepresentation;
            Data = data;
        }

        public object Data { get; set; }

        public override string ToString()
        {
            // Returns null when both the text and Data are null.
            return _stringRepresentation ?? Data?.ToString();
        }
    }
}
