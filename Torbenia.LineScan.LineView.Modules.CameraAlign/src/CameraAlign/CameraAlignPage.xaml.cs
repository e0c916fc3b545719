/*
 * Code-behind that builds the page's XAML content and binds it to the camera-alignment view model
 * passed in.
 */
namespace Torbenia.LineScan.LineView.Modules.CameraAlign
{
    /// <summary>
    /// Interaction logic for CameraAlignPage
    /// </summary>
    public partial class CameraAlignPage
    {
        internal CameraAlignPage(CameraAlignPageViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
