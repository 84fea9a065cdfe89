/*
 * A cow-selection page for linking: a hexadecimal keypad supplies the search text, which is pushed
 * into the view model's search term and mirrored into the search entry. Tapping a listed cow may
 * first ask for confirmation when that cow already has a MAC address, then opens a
 * sensor-selection page in the master-detail page's detail navigation stack. A lock-guarded flag
 * drops taps that arrive while one is still being handled. On each real size change the list and
 * keypad are split into halves by orientation, and disposing only raises the Disposed event.
 */
using System;
using System.Threading.Tasks;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LinkingSelectCowPage : ContentPage, Helpers.StringToHighlightedFormattedTextConverter.IProvidesHighlightSelector, IDisposable, IDisposedCallback
{
    private double _width;
    private double _height;
    /// <summary>
    /// Set while a tap is being handled, so repeat taps during the alert or navigation are ignored.
    /// </summary>
    private bool _isTapping;
    
    private LinkingSelectCowViewModel ViewModel { get; }

    /// <summary>
    /// Provides the search term to the StringToHighlightedFormattedTextConverter. 
    /// </summary>
    public Func<string> HighlightSelector { get; }
    
    private readonly object _lock = new object();

    public LinkingSelectCowPage(LinkingSelectCowViewModel viewModel)
    {
        // Just use the search term from the ViewModel each time ...
        HighlightSelector = () => ViewModel.SearchTerm;
        
        // The highlight lambda above reads ViewModel only when invoked, so assigning it here after
        // the lambda still works.
        ViewModel = viewModel;
        BindingContext = ViewModel;
        InitializeComponent();
        CowSearchEntry.Focused += CowSearchEntry_Focused;
        CowList.ItemTapped += CowList_ItemTapped;
        HexadecimalKeyboard.TextChanged += HexKeyboard_OnTextChanged;

        HexadecimalKeyboard.IsVisible = true;
    }

    private void CowSearchEntry_Focused(object sender, FocusEventArgs e)
    {
        HexadecimalKeyboard.IsVisible = true;
    }

    private void HexKeyboard_OnTextChanged(object sender, EventArgs e)
    {
        // The keypad is the source of the search text; the entry only mirrors it, and the view
        // model's search term also feeds HighlightSelector.
        ViewModel.SearchTerm = HexadecimalKeyboard.Text;
        CowSearchEntry.Text = HexadecimalKeyboard.Text;
    }

    private async void CowList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // Checking and setting the flag under one lock lets only one tap through at a time; the
        // others return at once.
        lock (_lock)
        {
            if (_isTapping)
            {
                return;
            }
                
            _isTapping = true;
        }

        try
        {
            if (!(e.Item is LinkingSelectCowViewModel.CowToShow cow))
            {
                // List item has no data context ...
                return;
            }

            if (!(Application.Current.MainPage is MasterDetailHomePage page))
            {
                // App not ready yet or no master detail page ...
                return;
            }
            
            // A non-blank MAC address means the cow is already linked, so the user must confirm;
            // Cancel returns here and the finally block clears the flag.
            if (!string.IsNullOrWhiteSpace(cow.MacAddress))
            {
                var result = await 
                        DisplayAlert(Translations.Translations.Warning,
                                     Translations.Translations.LinkingCowAlreadLinkedWarning,
                                     Translations.Translations.Ok,
                                     Translations.Translations.Cancel)
                    .ConfigureAwait(true);
                if (!result)
                {
                    return;
                }
            }
            
            ViewModel.Title = Translations.Translations.LinkingCow;
            
            // The sensor view model carries the cow's name, id and current MAC address as
            // PreviousMacAddress.
            var detailPage =
                LoadPageAnalyzed.Load(() => new LinkingSelectSensorViewModel
                                            {
                                                AnimalNrOrName = cow.AnimalNrOrName, CowId = cow.Id, PreviousMacAddress = cow.MacAddress
                                            }, 
                                      vm => new LinkingSelectSensorPage(vm));
            
            // Hides the master menu before the detail page navigates.
            page.IsPresented = false;

            await page.Detail.Navigation.PushAsync(detailPage).ConfigureAwait(true);
        }
        finally
        {
            _isTapping = false;
        }
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        // Size allocation can repeat with identical values; skipping those avoids resetting layout
        // bounds needlessly.
        if (width.Equals(_width) && height.Equals(_height))
        {
            return;
        }

        _width = width;
        _height = height;

        // With All flags, x, y, width and height are all proportions of the parent AbsoluteLayout.
        AbsoluteLayout.SetLayoutFlags(MainView, AbsoluteLayoutFlags.All);
        AbsoluteLayout.SetLayoutFlags(HexadecimalKeyboard, AbsoluteLayoutFlags.All);
            
        // Proportional bounds with All flags: landscape puts the list in the left half and the
        // keypad in the right half. At 800x400 that is 0–400 and 400–800. Portrait puts the list
        // in the top half and the keypad in the bottom half.
        if (_width > _height)
        {
            AbsoluteLayout.SetLayoutBounds(MainView, new Rectangle(0,0,0.5,1));
            // A proportional x of 1 aligns the keypad's right edge with the parent's right edge.
            AbsoluteLayout.SetLayoutBounds(HexadecimalKeyboard, new Rectangle(1,0,0.5,1));
        }
        else
        {
            AbsoluteLayout.SetLayoutBounds(MainView, new Rectangle(0,0,1,0.5));
            // A proportional y of 1 aligns the keypad's bottom edge with the parent's bottom edge.
            AbsoluteLayout.SetLayoutBounds(HexadecimalKeyboard, new Rectangle(0,1,1,0.5));
        }
    }

    public event EventHandler Disposed;

    /// <summary>
    /// Dispose only notifies subscribers and releases nothing itself.
    /// </summary>
    public void Dispose() => Disposed?.Invoke(this, EventArgs.Empty);
}
