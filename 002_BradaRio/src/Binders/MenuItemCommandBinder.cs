namespace BradaRio.Binders
{
    using System;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Input;
    using Android.Graphics.Drawables;

    using Android.Views;
    using Android.Widget;
    using BradaRio.Utilities;
    using ReactiveUI;

    /// <summary>
    /// Proides a Reactive command binder, so we can bind commands to Android Menu Item controls.
    /// </summary>
    internal class MenuItemCommandBinder : ReactiveUI.ICreatesCommandBinding
    {
        /// <summary>
        /// Binds an ICommand to an android MenuItem.
        /// </summary>
        /// <param name="command">The command to attach.</param>
        /// <param name="target">The target object which exposes the specified Event.</param>
        /// <param name="commandParameter">The commandParameter to attach.</param>
        /// <returns>An IDisposable object that removes the command binding.</returns>
        public IDisposable BindCommandToObject(ICommand command, object target, IObservable<object> commandParameter)
            => BindCommandToObject<EventArgs>(command, target, commandParameter, "Click");

        /// <summary>
        /// Binds an ICommand to an android MenuItem.
        /// </summary>
        /// <param name="command">The command to attach.</param>
        /// <param name="target">The target object which exposes the specified Event.</param>
        /// <param name="commandParameter">The commandParameter to attach.</param>
        /// <param name="eventName">Event name.</param>
        /// <typeparam name="TEventArgs">TEventArgs parameter.</typeparam>
        /// <returns>An IDisposable object that removes the command binding.</returns>
        public IDisposable BindCommandToObject<TEventArgs>(ICommand command, object target, IObservable<object> commandParameter, string eventName)
        {
            // The cast throws for any target that is not an IMenuItem; GetAffinityForObject makes
            // this binder win only for menu items.
            var view = (IMenuItem)target;

            // The listener replaces whatever click listener the item already had.
            var surrogateClickListener = new GenericMenuItemOnMenuItemClickListener();
            view.SetOnMenuItemClickListener(surrogateClickListener);

            var compositeDisposable = new CompositeDisposable();

            // Both overloads bind to the listener's Click event, whatever event name is passed,
            // and the command always runs with a null parameter.
            compositeDisposable.Add(Observable
                .FromEventPattern(surrogateClickListener, "Click")
                .Subscribe(_ => { command.Execute(null); }));


            // Each CanExecuteChanged re-reads CanExecute, so the item greys out whenever the
            // command cannot run.
            compositeDisposable.Add(
                    Observable.FromEventPattern(x => command.CanExecuteChanged += x, x => command.CanExecuteChanged -= x)
                .Subscribe(x =>
                {
                    view.SetEnabled(command.CanExecute(null));
                }));

            // Sets the initial state, since nothing updates it until CanExecuteChanged first
            // fires.
            view.SetEnabled(command.CanExecute(null));
            // Disposing removes both subscriptions; the listener stays attached to the item.
            return compositeDisposable;
        }

        /// <summary>
        /// Called by ReactiveUI when determining the priority of this object as a CommandBinder.
        /// </summary>
        /// <param name="type">The type of the target to bind to.</param>
        /// <param name="hasEventTarget">A boolean indicating there is an EventTarget.</param>
        /// <returns>Returns the affinity object.</returns>
        public int GetAffinityForObject(Type type, bool hasEventTarget)
        {
            if (!typeof(IMenuItem).IsAssignableFrom(type))
            {
                return 0;
            }

            // Two outranks the zero returned for other types, so ReactiveUI picks this binder for
            // menu items.
            return 2;
        }
    }
}
