/*
 * Rates device speed by timing a fixed big-integer pi calculation and keeping a rolling average of
 * the last ten timings in milliseconds, so a larger CpuMark means a slower run. The constructor
 * loads the saved history and last-check time on a background task, computes the mark and
 * completes IsLoadedTask. It also subscribes to background sync, so each trigger queues
 * UpdateMark, which runs the benchmark on its own thread and saves the new history.
 */
using BradaRio.Services;
using BradaRio.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using Splat;
using BradaRio.Core.Extensions;

namespace BradaRio.Services
{
    public class CpuMarkService : IEnableLogger
    {
        private List<long> _cpuMarkHistory;
        /// <summary>
        /// Null until the first run is saved; UpdateMark compares it with now minus four hours, and
        /// a null value makes that comparison false.
        /// </summary>
        private DateTimeOffset? _lastCheck;

        private readonly IKeyValueStoreService _keyValueStore;

        private const string CpuMarkHistoryKey = "CpuMarkService__keyValueStore";
        private const string CpuMarkLastCheckKey = "CpuMarkService__lastCheck";

        public long CpuMark { get; private set; }
        private readonly TaskCompletionSource<bool> _isLoadedTcs = new TaskCompletionSource<bool>();
        public Task<bool> IsLoadedTask => _isLoadedTcs.Task;

        public CpuMarkService(IKeyValueStoreService keyValueStore, IBackgroundSyncService backgroundSyncService)
        {
            _keyValueStore = keyValueStore;

            Task.Run(async () =>
            {
                _cpuMarkHistory = await _keyValueStore.GetOrCreateObject(CpuMarkHistoryKey, () => new List<long>()).ConfigureAwait(false);

                _lastCheck = await _keyValueStore.GetOrCreateObject(CpuMarkLastCheckKey, () => (DateTimeOffset?)null).ConfigureAwait(false);

                CalculateMark();
                _isLoadedTcs.SetResult(true);
            });

            backgroundSyncService.OnTriggered += BackgroundSyncService_OnTriggered;
        }

        private void BackgroundSyncService_OnTriggered(object sender, WaitUntilTasksEventArgs e)
        {
            e.WaitUntilTheseTasksFinishedSuccesfully.Add(UpdateMark());
        }

        public async Task UpdateMark()
        {
            var appImportanceService = Splat.Locator.Current.GetService<IAppImportanceService>();
            // Skips only when all three hold: the app is in the background, a mark already exists
            // and the last check is over four hours old.
            if (!appImportanceService.IsAppInForeground && CpuMark != 0 && _lastCheck < DateTimeOffset.UtcNow.AddHours(-4))
            {
                return;
            }

            await IsLoadedTask.ConfigureAwait(false);

            var tcs = new TaskCompletionSource<bool>();
            // A dedicated thread runs the timed work, and tcs lets the async caller await its end.
            var thread = new Thread(new ThreadStart(() =>
            {
                var sw = new Stopwatch();
                sw.Start();
                GetPi(100, 2000);
                sw.Stop();

                _cpuMarkHistory.Add(sw.ElapsedMilliseconds);
                // Caps the history at ten samples by dropping the oldest.
                if (_cpuMarkHistory.Count > 10)
                {
                    _cpuMarkHistory.RemoveAt(0);
                }
                _lastCheck = DateTimeOffset.UtcNow;
                #pragma warning disable CS4014
                // Both saves start without being awaited, so they may finish after UpdateMark
                // returns.
                _keyValueStore.InsertAsync(CpuMarkHistoryKey, _cpuMarkHistory);
                _keyValueStore.InsertAsync(CpuMarkLastCheckKey, _lastCheck);
                #pragma warning restore CS4014

                CpuMark = (long)_cpuMarkHistory.Average();
                CalculateMark();
                tcs.TrySetResult(true);
            }));

            thread.Start();

            await tcs.Task.ConfigureAwait(false);
        }

        private void CalculateMark()
        {
            // DefaultIfEmpty(0) makes an empty history give 0 instead of throwing; for example,
            // [100, 120, 140] averages to 120.
            CpuMark = (long)_cpuMarkHistory.DefaultIfEmpty(0).Average();
        }

        private static BigInteger GetPi(int digits, int iterations)
        {
            // Machin's formula, pi = 16·arctan(1/5) − 4·arctan(1/239), in fixed point scaled by
            // 10^digits; ElementAt(iterations) pulls iterations+1 series terms. The result is only
            // timed and never used.
            return 16 * ArcTan1OverX(5, digits).ElementAt(iterations) - 4 * ArcTan1OverX(239, digits).ElementAt(iterations);
        }

        private static IEnumerable<BigInteger> ArcTan1OverX(int x, int digits)
        {
            var mag = BigInteger.Pow(10, digits);
            var sum = BigInteger.Zero;
            bool sign = true;
            for (var n = 1; ; n += 2)
            {
                // Integer division truncates each term; with x = 5, n = 1 and digits = 100, the
                // term is 10^100 / 5.
                var term = mag / (BigInteger.Pow(x, n) * n);
                if (sign)
                {
                    sum += term;
                }
                else
                {
                    sum -= term;
                }
                yield return sum;
                sign = !sign;
            }
        }
    }
}
