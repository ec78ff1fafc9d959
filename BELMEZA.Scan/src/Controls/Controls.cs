/*
 * Declares the app's own control types for XAML: two subclasses that add nothing to their bases,
 * and ToggleButton with its cancelable change arguments. ToggleButton keeps its image in step with
 * its state, because each property that affects the image calls updateImage from its change
 * callback. A click becomes a guarded flip. A button whose Enabled is false ignores the tap.
 * CheckedChangingCommand may veto the change through Cancel, and only after that is Checked set
 * and Command run.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace BELMEZA.Scan.Controls
{
	/// <summary>
	/// Runs a command when the named event of the element fires, the event arguments passed
	/// through EventArgsConverter.
	/// </summary>
	public class EventToCommandBehavior : Xamarin.CommunityToolkit.Behaviors.EventToCommandBehavior
	{
	}

	public class DwPicker : Picker
	{
	}

	/// <summary>
	/// Sent before a ToggleButton changes; setting Cancel keeps the current state.
	/// </summary>
	public class CheckedPropertyChangingEventArgs
	{
		public CheckedPropertyChangingEventArgs(bool newValue)
		{
			NewValue = newValue;
		}

		public bool NewValue { get; }
		public bool Cancel { get; set; }
	}

	/// <summary>
	/// An image button with a checked state: a tap asks CheckedChangingCommand first, then flips
	/// Checked and runs Command.
	/// </summary>
	public class ToggleButton : ImageButton
	{
		/// <summary>
		/// TwoWay by default, so a bound view model receives the flips that toggle makes without
		/// declaring the binding mode.
		/// </summary>
		public static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(ToggleButton), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((ToggleButton)b).updateImage());
		/// <summary>
		/// This is separate from the view's own IsEnabled, and it defaults to true, so the checked
		/// or unchecked image shows until Enabled is bound to false.
		/// </summary>
		public static readonly BindableProperty EnabledProperty = BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(ToggleButton), true, propertyChanged: (b, o, n) => ((ToggleButton)b).updateImage());
		public static readonly BindableProperty AnimateProperty = BindableProperty.Create(nameof(Animate), typeof(bool), typeof(ToggleButton), false);
		public static readonly BindableProperty CheckedImageProperty = BindableProperty.Create(nameof(CheckedImage), typeof(ImageSource), typeof(ToggleButton), propertyChanged: (b, o, n) => ((ToggleButton)b).updateImage());
		public static readonly BindableProperty UnCheckedImageProperty = BindableProperty.Create(nameof(UnCheckedImage), typeof(ImageSource), typeof(ToggleButton), propertyChanged: (b, o, n) => ((ToggleButton)b).updateImage());
		public static readonly BindableProperty DisabledImageProperty = BindableProperty.Create(nameof(DisabledImage), typeof(ImageSource), typeof(ToggleButton), propertyChanged: (b, o, n) => ((ToggleButton)b).updateImage());
		public static readonly BindableProperty CheckedChangingCommandProperty = BindableProperty.Create(nameof(CheckedChangingCommand), typeof(ICommand), typeof(ToggleButton));

		public bool Checked { get => (bool)GetValue(CheckedProperty); set => SetValue(CheckedProperty, value); }
		public bool Enabled { get => (bool)GetValue(EnabledProperty); set => SetValue(EnabledProperty, value); }
		public bool Animate { get => (bool)GetValue(AnimateProperty); set => SetValue(AnimateProperty, value); }
		[TypeConverter(typeof(ImageSourceConverter))]
		public ImageSource CheckedImage { get => (ImageSource)GetValue(CheckedImageProperty); set => SetValue(CheckedImageProperty, value); }
		[TypeConverter(typeof(ImageSourceConverter))]
		public ImageSource UnCheckedImage { get => (ImageSource)GetValue(UnCheckedImageProperty); set => SetValue(UnCheckedImageProperty, value); }
		[TypeConverter(typeof(ImageSourceConverter))]
		public ImageSource DisabledImage { get => (ImageSource)GetValue(DisabledImageProperty); set => SetValue(DisabledImageProperty, value); }
		public ICommand CheckedChangingCommand { get => (ICommand)GetValue(CheckedChangingCommandProperty); set => SetValue(CheckedChangingCommandProperty, value); }

		public ToggleButton()
		{
			Clicked += (s, e) => toggle();
		}

		private void toggle()
		{
			// A button with Enabled false does nothing at all: no veto query, no flip and no
			// command.
			if (!Enabled)
				return;
			var args = new CheckedPropertyChangingEventArgs(!Checked);
			// The veto command receives the same args object and may set Cancel on it; when it is
			// absent or CanExecute is false, the change goes ahead.
			if (CheckedChangingCommand?.CanExecute(args) == true)
				CheckedChangingCommand.Execute(args);
			if (args.Cancel)
				return;
			// Setting Checked triggers updateImage through the property callback, and through
			// TwoWay it writes the new value back to the bound source.
			Checked = args.NewValue;
			if (Command?.CanExecute(CommandParameter) == true)
				Command.Execute(CommandParameter);
		}

		private void updateImage()
		{
			// Disabled wins over Checked: Enabled false shows DisabledImage whatever Checked is,
			// and a state with no image set leaves Source null.
			Source = !Enabled ? DisabledImage : Checked ? CheckedImage : UnCheckedImage;
		}
	}
}
