/*
 * Repeats a callback on a System.Threading.Timer and pushes each tick to the thread pool; Start
 * must run before Stop, which disposes that timer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

public class StoppableTimer
{
        int interval;
        int delay;
        Action callback;
        Timer timer;

    public StoppableTimer(int interval, int delay, Action callback)
    {
        this.interval = interval;
        this.delay = delay;
        this.callback = callback;
    }

    public async void Start()
        {
           // The first tick comes after interval milliseconds, and later ticks come every delay
           // milliseconds.
           timer = new Timer(e =>
            {
                Task.Run(() => { callback(); });
            }, null, interval, delay);

        }

       public void Stop() {
            timer.Dispose();
        }
}
