/*
 * Works as an on-screen hex keypad: each key button appends its label to Text, undo drops the last
 * character, and the hide button makes the grid invisible; every change to Text raises
 * TextChanged.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HexadecimalKeyboard : Grid
    {
        private string _text = string.Empty;

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                // Fires on every assignment, even when the value is unchanged.
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler TextChanged;

        public HexadecimalKeyboard()
        {
            InitializeComponent();
        }

        private void HexKey_OnClicked(object sender, EventArgs e)
        {
            Text += ((Button)sender).Text;
        }

        private void Undo_OnClicked(object sender, EventArgs e)
        {
            // Empty or whitespace-only text is left untouched.
            if (!string.IsNullOrWhiteSpace(Text))
            {
                Text = Text.Substring(0, Text.Length - 1);
            }
        }

        private void HideKeyboard_OnClicked(object sender, EventArgs e)
        {
            IsVisible = false;
        }
    }
}
