/*
 * Page for choosing groups through a GroupSelectionViewModel: a completed save pops the page, and
 * leaving with unsaved changes asks whether to save them first.
 */
using BradaRio.ViewModels;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BradaRio.Views;

using Translations = BradaRio.Translations.Translations;

public partial class GroupSelectionPage
{
    public GroupSelectionPage()
    {
        ViewModel = new GroupSelectionViewModel(null);
        BindingContext = ViewModel;

        InitializeComponent();

        ViewModel.SaveCommand.SelectMany(async _ =>
            {
                // Pops only while this page is on top, so a save started from OnDisappearing after
                // the page has left does not pop another page.
                if (Navigation.NavigationStack.LastOrDefault() == this)
                    await Navigation.PopAsync().ConfigureAwait(false);

                return Unit.Default;
            })
            .Subscribe();
    }

    public GroupSelectionViewModel ViewModel { get; set; }

    protected override async void OnDisappearing()
    {
        if (ViewModel.IsDirty)
        {
            var answer = await DisplayAlert(Translations.Groups, Translations.DoYouWantToSaveChanges, Translations.Yes, Translations.No);

            // Both subscribe handlers are empty, so a failed save is ignored here instead of
            // escaping this async void method.
            if (answer)
                ViewModel.SaveCommand.Execute().Subscribe(_ => { }, _ => { });
        }

        base.OnDisappearing();
    }

    /// <summary>
    /// Ignores e.Value and always calls ToggleAll.
    /// </summary>
    private void OnAllToggled(object sender, ToggledEventArgs e)
    {
        ViewModel.ToggleAll();
    }
}
