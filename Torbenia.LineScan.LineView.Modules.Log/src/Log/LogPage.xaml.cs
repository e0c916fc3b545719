/*
 * Keeps the log list scrolled to its newest entry by handling change notifications from the view
 * model's Log collection.
 */
using Torbenia.LineScan.LineView.Core;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.Log
{
    /// <summary>
    /// Interaction logic for LogPage.xaml
    /// </summary>
    public partial class LogPage : UserControl
    {
        public LogPage()
        {
            InitializeComponent();

            LogPageViewModel vm = (LogPageViewModel)this.DataContext;
            vm.Log.CollectionChanged += this.EntryAdded;
        }

        private void EntryAdded(object sender, NotifyCollectionChangedEventArgs args)
        {
            // After a Clear the count is 0, so the check fails and nothing scrolls.
            if (logList.Items.Count - 1 >= 0)
                logList.ScrollIntoView(logList.Items[logList.Items.Count - 1]);
        }
    }
}
