namespace Torbenia.LineScan.LineView.Core
{
    /// <summary>
    /// The remote side of an ObservableNamedDataProxy: values by name.
    /// </summary>
    public interface IDataProxyProvider<T>
    {
        T GetValue(string name);
        void SetValue(string name, T value);
    }
}
