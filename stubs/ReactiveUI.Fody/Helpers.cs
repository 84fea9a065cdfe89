// Stand-in for ReactiveUI.Fody.Helpers (not served on NuGet here). [Reactive] setters are
// rewritten at build time by the in-solution weaver in stubs/ReactiveUI.Fody.Weaver; an
// [ObservableAsProperty] property is filled by ToPropertyEx through its backing field.
using System;
using System.Linq.Expressions;
using System.Reflection;
using ReactiveUI;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ObservableAsPropertyAttribute : Attribute
    {
    }

    public static class ObservableAsPropertyExtensions
    {
        /// <summary>
        /// Stores each value of the observable in the get-only auto-property's backing field and
        /// raises its change notifications.
        /// </summary>
        public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(this IObservable<TRet> item, TObj source, Expression<Func<TObj, TRet>> property)
            where TObj : IReactiveObject
        {
            var name = ((MemberExpression)property.Body).Member.Name;
            FieldInfo field = null;
            for (var type = source.GetType(); field == null && type != null; type = type.BaseType)
            {
                field = type.GetField($"<{name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
            }
            if (field == null)
            {
                throw new ArgumentException($"{name} is not an auto-property of {source.GetType()}", nameof(property));
            }
            return new ObservableAsPropertyHelper<TRet>(
                item,
                value =>
                {
                    field.SetValue(source, value);
                    source.RaisePropertyChanged(name);
                },
                _ => source.RaisePropertyChanging(name),
                initialValue: default);
        }
    }
}
