using System;
using System.Threading.Tasks;
using System.Reactive.Subjects;

namespace Torbenia.LineScan.LineView.Core
{
    /// <summary>
    /// A data type that can observed on change updated (e.g. with a callback)
    /// </summary>
    /// <typeparam name="T">The underlying type this class proxies</typeparam>
    public class ObservableDataProxy<T> : IObserver<T>, IObservable<T>
    {
        /// <summary>
        /// Cached last value, written under _locker1 by OnNext and under _locker2 by the derived
        /// class.
        /// </summary>
        protected T _value;
        /// <summary>
        /// A plain Subject, so subscribers receive only values pushed after they subscribe, never
        /// the current one.
        /// </summary>
        private Subject<T> _subject = new Subject<T>();
        /// <summary>
        /// Guards the cache and the subject. Derived code takes _locker2 before this lock; taking
        /// them in the other order risks deadlock.
        /// </summary>
        protected readonly Object _locker1 = new object();

        public ObservableDataProxy() {}

        /// <summary>
        /// Constructor with an initial value.
        /// </summary>
        /// <param name="t">The initial value</param>
        public ObservableDataProxy(T t)
        {
            _value = t;
        }

        /// <summary>
        /// Explicit implementation, so subscribing needs a reference typed as IObservable&lt;T&gt;.
        /// </summary>
        IDisposable IObservable<T>.Subscribe(IObserver<T> observer)
        {
            return _subject.Subscribe(observer);
        }

        public void OnCompleted()
        {
            lock(_locker1) {_subject.OnCompleted();}
        }

        public void OnError(Exception error)
        {
            lock(_locker1) { _subject.OnError(error); }
        }

        public void OnNext(T value)
        {
            // Storing and notifying share one lock, so observers see values in the order they were
            // stored.
            lock(_locker1) { _value = value; _subject.OnNext(value);}
            
        }

        /// <summary>
        /// gets the data type
        /// </summary>
        /// <returns>value</returns>
        public T GetValueLocal()
        {
            // Reads the cache only; the provider is never queried here.
            T value = default(T);
            lock (_locker1) { value = _value; }
            return value;
        }

        /// <summary>
        /// set the value type local only (will update all observers)
        /// </summary>
        /// <param name="value">value</param>
        public void SetValueLocal(T value)
        {
            OnNext(value);
        }
    }

    /// <summary>
    /// A named data proxy that can interface with an external data source via a set provider
    /// </summary>
    /// <typeparam name="T">The type to be proxied</typeparam>
    public class ObservableNamedDataProxy<T> : ObservableDataProxy<T>
    {
        private IDataProxyProvider<T> _provider;
        protected readonly Object _locker2 = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">name of the data proxy</param>
        /// <param name="t">initial value</param>
        /// <param name="provider">IDataProxyProvider<T> that the proxy will communicate with: established at construciton by the proxy manager class</param>
        public ObservableNamedDataProxy(string name, T t, IDataProxyProvider<T> provider, bool suppressRemoteInit)
            : base(t)
        {
            Name = name;
            _provider = provider;

            //this NEEDS to be initialized.
            if (!suppressRemoteInit)
            {
                // Writes the initial value through to the provider; a provider exception
                // propagates out of the constructor.
                SetValue(t);
            }
        }

        /// <summary>
        /// Default ctor, will construct a named proxy but replashes it's values by the provider when GetValue is called.
        /// </summary>
        /// <param name="name">name of the data proxy</param>
        /// <param name="provider">IDataProxyProvider<T> that the proxy will communicate with: established at construciton by the proxy manager class</param>
        public ObservableNamedDataProxy(string name, IDataProxyProvider<T> provider, bool suppressRemoteInit)
        {
            Name = name;
            _provider = provider;

            //Clients must subscribe to the value in the provider.
            //Must retrieve the value in case a client has already written the value: this will trigger a push up to any observers!
            if (!suppressRemoteInit)
            {
                // Pulls the provider's current value and publishes it; a provider failure is
                // logged instead of thrown.
                GetValue();
            }
        }


        /// <summary>
        /// Gets the name of the key
        /// </summary>
        private string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Sets the value of the data type.
        /// </summary>
        /// <param name="typeValue">value being proxied</param>
        public void SetValue(T typeValue)
        {
            lock (_locker2) 
            { 
                // The provider is written first; if it throws, OnNext is skipped, the cache keeps
                // its old value and the exception reaches the caller.
                _provider.SetValue(Name, typeValue); 
                OnNext(typeValue); 
            }
        }

        public async Task SetValueAsync(T typeValue)
        {
            await Task.Run(() => {
            lock (_locker2)
            {
                try
                {
                    _provider.SetValue(Name, typeValue);
                    // Cached only after the provider accepts the value.
                    _value = typeValue;
                }
                catch (Exception e)
                {
                    Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, $"Data proxy {Name}: {e.Message}");
                }
                Publish();
            }
            });
         }

        /// <summary>
        /// Gets the value of the data type
        /// </summary>
        /// <returns>The value of the ized data type</returns>
        public T GetValue()
        {
            T value = default(T);
            lock (_locker2)
            {
                try
                {
                    // On failure the method returns default(T) while the cache keeps its previous
                    // value.
                    _value = _provider.GetValue(Name);
                    value = _value;
                }
                catch (Exception e)
                {
                    // OnError would end the subject for every observer, so a failed provider call is
                    // logged and the cached value is published instead.
                    Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, $"Data proxy {Name}: {e.Message}");
                }
                Publish();
            }
            return value;
        }

        public async Task GetValueAsync()
        {
            await Task.Run(() => {
                lock (_locker2)
                {
                    try
                    {
                        _value = _provider.GetValue(Name);
                    }
                    catch (Exception e)
                    {
                        Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, $"Data proxy {Name}: {e.Message}");
                    }
                    Publish();
                }
            });
        }

        /// <summary>
        /// Notifies all the observers on this proxy with the current value
        /// </summary>
        public void Publish()
        {
            OnNext(_value);
        }
    }
}
