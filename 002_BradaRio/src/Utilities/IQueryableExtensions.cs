/*
 * Lets queries sort by a property named as a string, building the key selector x =>
 * (object)x.Property at runtime.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace BradaRio.Utilities
{
	public static class IQueryableExtensions
	{
		public static IOrderedQueryable<T> OrderBy<T>(this IQueryable<T> source, string propertyName)
		{
			return source.OrderBy(ToLambda<T>(propertyName));
		}

		public static IOrderedQueryable<T> OrderByDescending<T>(this IQueryable<T> source, string propertyName)
		{
			return source.OrderByDescending(ToLambda<T>(propertyName));
		}

		static Expression<Func<T, object>> ToLambda<T>(string propertyName)
		{
			var parameter = Expression.Parameter(typeof(T));

			// Expression.Property throws ArgumentException if T has no such property or field.
			// Convert boxes value types so that one lambda type fits every property.
			var property = Expression.Property(parameter, propertyName);
			var propAsObject = Expression.Convert(property, typeof(object));

			return Expression.Lambda<Func<T, object>>(propAsObject, parameter);
		}
	}
}
