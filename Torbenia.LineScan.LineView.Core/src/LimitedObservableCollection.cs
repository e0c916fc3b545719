using System.Collections.ObjectModel;

namespace Torbenia.LineScan.LineView.Core
{
    /// <summary>
    /// An observable list that keeps at most the newest max items; adding past that drops the oldest.
    /// </summary>
    public class LimitedObservableCollection<T>
    {
        private readonly ObservableCollection<T> _items = new ObservableCollection<T>();
        private readonly int _max;

        public LimitedObservableCollection(int max)
        {
            _max = max;
        }

        public void Add(T item)
        {
            _items.Add(item);
            while (_items.Count > _max)
            {
                _items.RemoveAt(0);
            }
        }

        public void Clear()
        {
            _items.Clear();
        }

        public ObservableCollection<T> GetObservableCollection()
        {
            return _items;
        }
    }
}
