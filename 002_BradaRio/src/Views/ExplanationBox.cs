/*
 * Builds a blue frame with a label and an example button, shown only in demo mode and only when
 * there is text or a command. Every change of Text or ButtonCommand reruns Update, which sets each
 * part's visibility from the current values.
 */
using System.Windows.Input;
using BradaRio.Demo;
using Xamarin.Forms;

namespace BradaRio.Views
{
    /// <summary>
    /// Demo-mode explanation above a screen: its text, and an example button when a command is
    /// given. Outside demo mode it stays hidden.
    /// </summary>
    public class ExplanationBox : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ExplanationBox), null, propertyChanged: (b, o, n) => ((ExplanationBox)b).Update());

        public static readonly BindableProperty ButtonCommandProperty =
            BindableProperty.Create(nameof(ButtonCommand), typeof(ICommand), typeof(ExplanationBox), null, propertyChanged: (b, o, n) => ((ExplanationBox)b).Update());

        private readonly Label _label = new Label { TextColor = Color.White };
        private readonly Button _button = new Button { Text = Translations.Translations.Example };

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ICommand ButtonCommand
        {
            get => (ICommand)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }

        public ExplanationBox()
        {
            Content = new Frame
            {
                BackgroundColor = Color.SteelBlue,
                Padding = 10,
                Content = new StackLayout { Children = { _label, _button } }
            };
            // Runs once before any binding, so the box starts hidden while both values are still
            // null.
            Update();
        }

        private void Update()
        {
            _label.Text = Text;
            _label.IsVisible = !string.IsNullOrWhiteSpace(Text);
            _button.Command = ButtonCommand;
            _button.IsVisible = ButtonCommand != null;
            // DemoState.DemoMode is read only here, so a later switch of demo mode shows only
            // after the next Text or ButtonCommand change. Text made only of whitespace counts as
            // none.
            IsVisible = DemoState.DemoMode && (_label.IsVisible || _button.IsVisible);
        }
    }
}
