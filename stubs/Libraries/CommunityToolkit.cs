// Stand-in for Xamarin.CommunityToolkit: XCT.Init, the toolkit's XAML namespace, TouchEffect (its
// Command runs when the element is tapped: the device calls TouchEffect.Tap) and
// NumericValidationBehavior (validates the entry's text as its properties say).
using System;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Behaviors")]

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        /// <summary>Makes the toolkit's types available to XAML; nothing else to set up.</summary>
        public static void Init() { }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    // The app imports this namespace but calls none of its extensions.
    static class Extensions { }
}

namespace Xamarin.CommunityToolkit.Effects
{
    public static class TouchEffect
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null);
        /// <summary>
        /// In this stub, PressedOpacity, PressedScale, NormalOpacity, PressedBackgroundColor and
        /// ShouldMakeChildrenInputTransparent are only stored. The toolkit's TouchEffect uses them
        /// to change the element while it is pressed and to make its children input transparent.
        /// </summary>
        public static readonly BindableProperty PressedOpacityProperty =
            BindableProperty.CreateAttached("PressedOpacity", typeof(double), typeof(TouchEffect), 1.0);
        public static readonly BindableProperty PressedScaleProperty =
            BindableProperty.CreateAttached("PressedScale", typeof(double), typeof(TouchEffect), 1.0);
        public static readonly BindableProperty NormalOpacityProperty =
            BindableProperty.CreateAttached("NormalOpacity", typeof(double), typeof(TouchEffect), 1.0);
        public static readonly BindableProperty PressedBackgroundColorProperty =
            BindableProperty.CreateAttached("PressedBackgroundColor", typeof(Color), typeof(TouchEffect), Color.Default);
        public static readonly BindableProperty ShouldMakeChildrenInputTransparentProperty =
            BindableProperty.CreateAttached("ShouldMakeChildrenInputTransparent", typeof(bool), typeof(TouchEffect), true);

        public static ICommand GetCommand(BindableObject b) => (ICommand)b.GetValue(CommandProperty);
        public static void SetCommand(BindableObject b, ICommand value) => b.SetValue(CommandProperty, value);
        public static double GetPressedOpacity(BindableObject b) => (double)b.GetValue(PressedOpacityProperty);
        public static void SetPressedOpacity(BindableObject b, double value) => b.SetValue(PressedOpacityProperty, value);
        public static double GetPressedScale(BindableObject b) => (double)b.GetValue(PressedScaleProperty);
        public static void SetPressedScale(BindableObject b, double value) => b.SetValue(PressedScaleProperty, value);
        public static double GetNormalOpacity(BindableObject b) => (double)b.GetValue(NormalOpacityProperty);
        public static void SetNormalOpacity(BindableObject b, double value) => b.SetValue(NormalOpacityProperty, value);
        public static Color GetPressedBackgroundColor(BindableObject b) => (Color)b.GetValue(PressedBackgroundColorProperty);
        public static void SetPressedBackgroundColor(BindableObject b, Color value) => b.SetValue(PressedBackgroundColorProperty, value);
        public static bool GetShouldMakeChildrenInputTransparent(BindableObject b) => (bool)b.GetValue(ShouldMakeChildrenInputTransparentProperty);
        public static void SetShouldMakeChildrenInputTransparent(BindableObject b, bool value) => b.SetValue(ShouldMakeChildrenInputTransparentProperty, value);

        /// <summary>A tap on the element (the device's touch): runs its Command when it can execute.</summary>
        public static void Tap(VisualElement element)
        {
            // The command always gets a null parameter here, because this stub has no
            // CommandParameter property; the toolkit's TouchEffect passes its CommandParameter.
            var command = GetCommand(element);
            if (element.IsEnabled && command?.CanExecute(null) == true)
            {
                command.Execute(null);
            }
        }
    }
}

namespace Xamarin.CommunityToolkit.Behaviors
{
    [Flags]
    public enum ValidationFlags
    {
        None = 0,
        ValidateOnValueChanging = 1,
    }

    /// <summary>Valid when the text is a number within MinimumValue..MaximumValue with at most
    /// MaximumDecimalPlaces decimals; applies InvalidStyle to the entry while it is not.</summary>
    public class NumericValidationBehavior : Behavior<InputView>
    {
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(
            nameof(IsValid), typeof(bool), typeof(NumericValidationBehavior), true, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((NumericValidationBehavior)b).OnPropertyChanged(nameof(IsNotValid)));

        InputView _view;
        Style _validStyle;

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        public bool IsNotValid => !IsValid;
        public Style InvalidStyle { get; set; }
        public double MinimumValue { get; set; } = double.NegativeInfinity;
        public double MaximumValue { get; set; } = double.PositiveInfinity;
        public int MaximumDecimalPlaces { get; set; } = int.MaxValue;
        public ValidationFlags Flags { get; set; }

        protected override void OnAttachedTo(InputView view)
        {
            base.OnAttachedTo(view);
            _view = view;
            // The view's style when the behavior is attached serves as the valid style and is
            // restored when the text becomes valid again; the toolkit has a separate ValidStyle
            // property, which this stub lacks.
            _validStyle = view.Style;
            SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: view));
            view.TextChanged += OnTextChanged;
            OnTextChanged(view, null);
        }

        protected override void OnDetachingFrom(InputView view)
        {
            view.TextChanged -= OnTextChanged;
            RemoveBinding(BindingContextProperty);
            _view = null;
            base.OnDetachingFrom(view);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Only ValidateOnValueChanging starts validation in this stub, both when the behavior
            // is attached and on each text change. Flags defaults to None, so without that flag
            // IsValid stays true. The toolkit's ValidationFlags has more members, with other
            // values, for attaching, focusing and unfocusing.
            if (!Flags.HasFlag(ValidationFlags.ValidateOnValueChanging))
            {
                return;
            }

            IsValid = Validate(_view.Text);
            if (InvalidStyle != null)
            {
                _view.Style = IsValid ? _validStyle : InvalidStyle;
            }
        }

        bool Validate(string text)
        {
            var culture = CultureInfo.CurrentCulture;
            if (!double.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, culture, out var value)
                || value < MinimumValue || value > MaximumValue)
            {
                return false;
            }

            var separator = text.IndexOf(culture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
            var decimals = separator < 0 ? 0 : text.Length - separator - culture.NumberFormat.NumberDecimalSeparator.Length;
            return (separator < 0 || decimals > 0) && decimals <= MaximumDecimalPlaces;
        }
    }
}
