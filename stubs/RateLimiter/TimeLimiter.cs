// Stand-in for the NuGet packages RateLimiter and ComposableAsync, which NuGet does not serve here.
// Only the members that clsSellingPartner calls: TimeLimiter.GetFromMaxCountByInterval and
// "await limiter", letting at most the given count of passes through in any such interval
// (System.Threading.RateLimiting's windows move in segments, which can let more through).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace RateLimiter
{
    public class TimeLimiter
    {
        private readonly int iMaxCount;
        private readonly TimeSpan tsInterval;
        private readonly Stopwatch swClock = Stopwatch.StartNew();
        // 直近 iMaxCount 件の通過時刻
        private readonly Queue<TimeSpan> queuePassed = new Queue<TimeSpan>();
        private readonly SemaphoreSlim semLock = new SemaphoreSlim(1, 1);

        private TimeLimiter(int _maxcount, TimeSpan _interval)
        {
            iMaxCount = _maxcount;
            tsInterval = _interval;
        }

        public static TimeLimiter GetFromMaxCountByInterval(int _maxcount, TimeSpan _interval)
            => new TimeLimiter(_maxcount, _interval);

        /// <summary>
        /// 通過できるまで待つ（最も古い通過から間隔が過ぎるまで）
        /// </summary>
        internal async Task Enqueue()
        {
            await semLock.WaitAsync();
            try
            {
                if (queuePassed.Count >= iMaxCount)
                {
                    var tsOldest = queuePassed.Dequeue();
                    TimeSpan tsWait;
                    while ((tsWait = tsOldest + tsInterval - swClock.Elapsed) > TimeSpan.Zero)
                    {
                        await Task.Delay(tsWait);
                    }
                }
                queuePassed.Enqueue(swClock.Elapsed);
            }
            finally
            {
                semLock.Release();
            }
        }
    }
}

namespace ComposableAsync
{
    public static class DispatcherExtension
    {
        public static TaskAwaiter GetAwaiter(this RateLimiter.TimeLimiter _limiter) => _limiter.Enqueue().GetAwaiter();
    }
}
