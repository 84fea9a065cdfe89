/*
 * Event arguments into which handlers add tasks, which the raiser then awaits together through
 * WhenAsync. WhenAsync completes at once for an empty list and faults if any added task faults.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BradaRio.Services
{
	public class WaitUntilTasksEventArgs : EventArgs
	{
		public IList<Task> WaitUntilTheseTasksFinishedSuccesfully { get; }

		public WaitUntilTasksEventArgs()
		{
			WaitUntilTheseTasksFinishedSuccesfully = new List<Task>();
		}

		public async Task WhenAsync()
		{
			await Task.WhenAll(WaitUntilTheseTasksFinishedSuccesfully).ConfigureAwait(false);
		}
	}
}
