// Stand-in for CommunityToolkit.Maui (InvertedBoolConverter).
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Converters
{
    /// <summary>Turns true into false and false into true, both ways.</summary>
    public class InvertedBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : throw new ArgumentException("Value is not a bool", nameof(value));

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => this.Convert(value, targetType, parameter, culture);
    }
}
