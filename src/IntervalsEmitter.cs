/*
 * Emits a Unit signal at start and then every interval, discarding the Rx timer's tick counts.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Lornetec.Licensing;

namespace Lornetec.CompareTool
{
    public class IntervalsEmitter : IIntervalsEmitter
    {
        public IObservable<Unit> Signals(DateTimeOffset start, TimeSpan interval)
        {
            return Observable.Timer(start, interval).Select(_ => Unit.Default);
        }
    }
}
