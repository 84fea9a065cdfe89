/*
 * Describes a chart view model in two forms: a non-generic base for untyped access, and a generic
 * version that exposes typed reactive commands.
 */
using System.Reactive;
using System.Windows.Input;
using BradaRio.ChartModels;
using ReactiveUI;

namespace BradaRio.ViewModels;

public interface IChartViewModel<T> : IChartViewModel {
    /// <summary>
    /// Hides the base ICommand FetchChart, so implementers must supply both members, usually one of
    /// them explicitly.
    /// </summary>
    ReactiveCommand<Unit, T> FetchChart { get; }
    ReactiveCommand<Unit, T> LoadChart { get; }
}

public interface IChartViewModel
{
    BaseChartModel ChartModel { get; }
    ICommand FetchChart { get; }
}
