/*
 * Displays a view model's animal list and forwards the page's own commands to that view model. The
 * constructor sets the view model as binding context before the XAML loads. It then re-binds the
 * list whenever the animal collection changes. Finally it builds two commands that pass a tapped
 * animal or alert button on to view model commands. Exceptions these two commands throw are
 * logged.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using BradaRio.Models;
using BradaRio.Translations;
using BradaRio.ViewModels;
using ReactiveUI;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AnimalListPage : ContentPage, IEnableLogger
{
    /// <summary>
    /// Owns the collection-changed subscription; disposing it detaches the handler from the animal
    /// collection.
    /// </summary>
    readonly CompositeDisposable _viewModelDependentDisposabled;

    public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(nameof(ViewModel), typeof(BaseAnimalListViewModel), typeof(AnimalListPage), null, BindingMode.OneWay);

    public BaseAnimalListViewModel ViewModel
    {
        get => (BaseAnimalListViewModel)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    public AnimalListPage(BaseAnimalListViewModel viewModel, SecurityPageModel security)
    {
        ViewModel = viewModel;
        BindingContext = ViewModel;

        InitializeComponent();

        _viewModelDependentDisposabled?.Dispose();
        _viewModelDependentDisposabled = new CompositeDisposable();
        // The view model's AnimalsList must implement INotifyCollectionChanged, or the cast throws
        // when Subscribe attaches the handler.
        Observable.FromEventPattern<System.Collections.Specialized.NotifyCollectionChangedEventHandler,
                System.Collections.Specialized.NotifyCollectionChangedEventArgs>(
                h => ((System.Collections.Specialized.INotifyCollectionChanged)ViewModel.AnimalsList).CollectionChanged += h,
                h => ((System.Collections.Specialized.INotifyCollectionChanged)ViewModel.AnimalsList).CollectionChanged -= h)
            .Subscribe(_ =>
            {
                // Clearing ItemsSource before assigning the same collection again makes the list
                // reload every item rather than keep a stale binding.
                AnimalsList.ItemsSource = null;
                AnimalsList.ItemsSource = ViewModel.AnimalsList;
            })
            .DisposeWith(_viewModelDependentDisposabled);

        NavigateToCowDetailCommand = ReactiveCommand.Create<AnimalModel>((animal) =>
        {
            if (animal != null)
            {
                // Execute only runs once subscribed; the empty error handler means view model
                // failures never reach ThrownExceptions here.
                ViewModel.AnimalSelectionCommand.Execute(animal).Subscribe(x => { }, x => { });
                // Resets the highlighted row after navigation starts.
                AnimalsList.SelectedItem = null;
            }
        });
        NavigateToCowDetailCommand.ThrownExceptions.Subscribe(exception => this.Log().Error(exception, "Error in NavigateToCowDetailCommand"));

        NavigateToChartCommand = ReactiveCommand.Create((AlertButton button) =>
        {
            if (button != null)
            {
                // Sends the button's animal and alert type as one tuple.
                ViewModel.NavigateToChartCommand.Execute((button.Animal, button.CurrentAlertType))
                    .Subscribe(x => { }, x => { });
            }
        });
        NavigateToChartCommand.ThrownExceptions.Subscribe(exception => this.Log().Error(exception, "Error in NavigateToChartCommand"));
    }

    public ReactiveCommand<Unit, Unit> AnimalGroupFilterCommand { get; set; }

    public ReactiveCommand<AnimalModel, Unit> NavigateToCowDetailCommand { get; set; }

    public ReactiveCommand<AlertButton, Unit> NavigateToChartCommand { get; set; }
}
