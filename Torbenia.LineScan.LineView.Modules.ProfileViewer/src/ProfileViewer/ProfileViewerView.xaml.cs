/*
 * View with no code-behind logic beyond loading its XAML layout in the constructor.
 */
using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.ProfileViewer
{
    /// <summary>
    /// Interaction logic for ProfileViewerView.xaml
    /// </summary>
    public partial class ProfileViewerView : UserControl
    {
        public ProfileViewerView()
        {
            InitializeComponent();
        }
    }
}
