// Stand-in for UniRx: the operators the game calls, and a MainThreadDispatcher component, made on first
// use, that runs the queued work once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => new AnonymousObservable<T>(subscribe);

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) =>
            Create<TR>(o => source.Subscribe(new Observer<T>(value =>
            {
                TR result;
                try
                {
                    result = selector(value);
                }
                catch (Exception e)
                {
                    o.OnError(e);
                    return;
                }
                o.OnNext(result);
            }, o.OnError, o.OnCompleted)));

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            source.Subscribe(onNext, e => ExceptionDispatchInfo.Capture(e).Throw());

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) =>
            source.Subscribe(new Observer<T>(onNext, onError, () => { }));

        // Each notification waits for the next frame; disposing drops what is still queued.
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) => Create<T>(o =>
        {
            var subscription = new Subscription();
            subscription.Inner = source.Subscribe(new Observer<T>(
                value => MainThreadDispatcher.Post(() => { if (!subscription.Disposed) o.OnNext(value); }),
                e => MainThreadDispatcher.Post(() => { if (!subscription.Disposed) o.OnError(e); }),
                () => MainThreadDispatcher.Post(() => { if (!subscription.Disposed) o.OnCompleted(); })));
            return subscription;
        });

        // On an error, onError is told first (what it throws goes on); then the source is subscribed
        // again after the delay, at most retryCount times.
        public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError, int retryCount, TimeSpan delay)
            where TException : Exception => Create<T>(o =>
        {
            var subscription = new Subscription();
            var count = 0;
            void Run() => subscription.Inner = source.Subscribe(new Observer<T>(o.OnNext, e =>
            {
                // An error that is not a TException skips onError here but is still retried,
                // whereas UniRx's OnErrorRetry catches only TException and passes any other error
                // straight to the observer.
                if (e is TException error)
                {
                    try
                    {
                        onError(error);
                    }
                    catch (Exception thrown)
                    {
                        o.OnError(thrown);
                        return;
                    }
                }
                if (++count > retryCount)
                    o.OnError(e);
                else
                    MainThreadDispatcher.Post(() => { if (!subscription.Disposed) Run(); }, delay);
            }, o.OnCompleted));
            Run();
            return subscription;
        });

        private class AnonymousObservable<T> : IObservable<T>
        {
            private readonly Func<IObserver<T>, IDisposable> _subscribe;

            public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) => _subscribe = subscribe;

            public IDisposable Subscribe(IObserver<T> observer) => _subscribe(observer) ?? new Subscription();
        }

        /// <summary>
        /// This observer forwards every call, including ones that come after OnError or
        /// OnCompleted, whereas the observers UniRx's Create builds stop passing calls on after
        /// either.
        /// </summary>
        private class Observer<T> : IObserver<T>
        {
            private readonly Action<T> _onNext;
            private readonly Action<Exception> _onError;
            private readonly Action _onCompleted;

            public Observer(Action<T> onNext, Action<Exception> onError, Action onCompleted)
            {
                _onNext = onNext;
                _onError = onError;
                _onCompleted = onCompleted;
            }

            public void OnNext(T value) => _onNext(value);
            public void OnError(Exception error) => _onError(error);
            public void OnCompleted() => _onCompleted();
        }

        private class Subscription : IDisposable
        {
            public IDisposable Inner;
            public bool Disposed;

            public void Dispose()
            {
                Disposed = true;
                Inner?.Dispose();
            }
        }
    }

    public class MainThreadDispatcher : MonoBehaviour
    {
        private static MainThreadDispatcher _instance;
        private readonly List<(float Due, Action Action)> _queue = new List<(float, Action)>();
        private float _time;

        /// <summary>
        /// The delay is measured against time summed from Time.deltaTime in this component's
        /// Update. UniRx's own Post takes an Action&lt;object&gt; with a state and has no delay.
        /// </summary>
        public static void Post(Action action, TimeSpan delay = default)
        {
            if (!_instance)
                _instance = new GameObject("MainThreadDispatcher").AddComponent<MainThreadDispatcher>();
            _instance._queue.Add((_instance._time + (float)delay.TotalSeconds, action));
        }

        internal override void Update()
        {
            _time += Time.deltaTime;
            foreach (var item in _queue.Where(i => i.Due <= _time).ToList())
            {
                _queue.Remove(item);
                item.Action();
            }
        }
    }
}
