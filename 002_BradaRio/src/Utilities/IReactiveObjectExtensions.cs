using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ReactiveUI;

namespace BradaRio.Utilities
{
	/// <summary>
	/// If you need the old set and raise more than once, then you can use this solution:
	/// <see cref="https://www.reactiveui.net/docs/handbook/property-change-notifications/#multiple-property-change-notifications"/>
	/// </summary>
	public static class IReactiveObjectExtensions
	{
		/// <summary>
		/// Raises changing for every name before the field changes and changed after it, so
		/// observers see the old value first and the new one afterwards.
		/// </summary>
		public static TRet RaiseMultipleAndSetIfChanged<TObj, TRet>(
			this TObj This, ref TRet backingField, TRet newValue,
			[CallerMemberName] string? propertyName = null,
			params string[] propertyNames)
			where TObj : IReactiveObject
		{
			// An equal value raises nothing, including for the extra property names.
			if (EqualityComparer<TRet>.Default.Equals(backingField, newValue))
			{
				return newValue;
			}

			This.RaisePropertyChanging(propertyName);
			foreach (var propertyNameX in propertyNames)
			{
				This.RaisePropertyChanging(propertyNameX);
			}

			backingField = newValue;

			This.RaisePropertyChanged(propertyName);
			foreach (var propertyNameX in propertyNames)
			{
				This.RaisePropertyChanged(propertyNameX);
			}

			return newValue;
		}
	}
}
