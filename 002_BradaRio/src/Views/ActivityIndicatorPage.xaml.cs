/*
 * Page whose Text property reads and writes the Label's text, using the page itself as its binding
 * context.
 */
using Xamarin.Forms;

namespace BradaRio.Views
{
    public partial class ActivityIndicatorPage : ContentPage
    {
        public string Text
        {
            get => Label.Text;
            set => Label.Text = value;
        }

        public ActivityIndicatorPage()
        {
            BindingContext = this;
            InitializeComponent();
        }
    }
}
