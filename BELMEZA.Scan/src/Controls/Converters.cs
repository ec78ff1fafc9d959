using System;
using System.Globalization;
using Xamarin.Forms;

namespace BELMEZA.Scan.Controls
{
	/// <summary>
	/// Hands a list's newly selected item to a command.
	/// </summary>
	public class ItemSelectedEventArgsConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as SelectedItemChangedEventArgs)?.SelectedItem;
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
	}

	/// <summary>
	/// Hands a list's tapped item to a command.
	/// </summary>
	public class ItemTappedEventArgsConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as ItemTappedEventArgs)?.Item;
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
	}

	/// <summary>
	/// Hands a carousel's current item to a command.
	/// </summary>
	public class CurrentItemChangedEventArgsConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as CurrentItemChangedEventArgs)?.CurrentItem;
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
	}

	/// <summary>
	/// An empty entry is null; text that is no whole number is null as well.
	/// </summary>
	public class NullableIntConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value?.ToString() ?? string.Empty;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> int.TryParse(value as string, NumberStyles.Integer, culture, out var number) ? number : (int?)null;
	}

	/// <summary>
	/// An empty entry is null; text that is no number is null as well.
	/// </summary>
	public class NullableDoubleConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			=> value is double number ? number.ToString(culture) : string.Empty;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> double.TryParse(value as string, NumberStyles.Float, culture, out var number) ? number : (double?)null;
	}

	/// <summary>
	/// An empty or blank entry is null.
	/// </summary>
	public class NullableStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value as string ?? string.Empty;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> string.IsNullOrWhiteSpace(value as string) ? null : value;
	}
}
