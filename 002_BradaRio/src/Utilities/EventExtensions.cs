/*
 * A generic event-argument wrapper, plus helpers that raise an event only when it has subscribers;
 * one builds the wrapper from a value, the other reports whether any handler ran.
 */
using System;

namespace BradaRio.Utilities
{
	public class EventArgs<T> : EventArgs
	{
		public EventArgs(T value)
		{
			Value = value;
		}

		public T Value { get; }
	}

	public static class EventExtensions
	{
		public static void Invoke<T>(this EventHandler<EventArgs<T>> handler, object sender, T value)
		{
			handler?.Invoke(sender, new EventArgs<T>(value));
		}

		public static bool TryInvoke<T>(this EventHandler<T>? handler, object? sender, T args)
			where T : EventArgs
		{
			if (handler == null)
			{
				return false;
			}
			handler.Invoke(sender, args);
			return true;
		}
	}
}
