// Stand-in for MaterialDesignThemes (MaterialDesignThemes.Wpf), which is not served here: only the members LineView calls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// Shows its Content and, while IsOpen, DialogContent centred on a dimmed layer over it.
    /// With CloseOnClickAway a click on the dimmed layer closes the dialog.
    /// </summary>
    public class DialogHost : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(DialogHost),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty CloseOnClickAwayProperty = DependencyProperty.Register(nameof(CloseOnClickAway), typeof(bool), typeof(DialogHost),
            new PropertyMetadata(false));

        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(nameof(DialogContent), typeof(object), typeof(DialogHost));

        static DialogHost()
        {
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Content)) { RelativeSource = RelativeSource.TemplatedParent });

            var dialogContent = new FrameworkElementFactory(typeof(ContentPresenter));
            dialogContent.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(DialogContent)) { RelativeSource = RelativeSource.TemplatedParent });
            var dialog = new FrameworkElementFactory(typeof(Border));
            dialog.SetValue(Border.BackgroundProperty, Brushes.White);
            dialog.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            dialog.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            dialog.AppendChild(dialogContent);

            var overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)));
            overlay.SetBinding(VisibilityProperty, new Binding(nameof(IsOpen)) { RelativeSource = RelativeSource.TemplatedParent, Converter = new BooleanToVisibilityConverter() });
            overlay.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnOverlayClicked));
            overlay.AppendChild(dialog);

            var grid = new FrameworkElementFactory(typeof(Grid));
            grid.AppendChild(content);
            grid.AppendChild(overlay);
            // The template is built here in code, a white panel on a dimmed layer with no
            // transition, where the library's DialogHost takes its look from theme resources.
            TemplateProperty.OverrideMetadata(typeof(DialogHost), new FrameworkPropertyMetadata(new ControlTemplate(typeof(DialogHost)) { VisualTree = grid }));
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public bool CloseOnClickAway
        {
            get { return (bool)GetValue(CloseOnClickAwayProperty); }
            set { SetValue(CloseOnClickAwayProperty, value); }
        }

        public object DialogContent
        {
            get { return GetValue(DialogContentProperty); }
            set { SetValue(DialogContentProperty, value); }
        }

        private static void OnOverlayClicked(object sender, MouseButtonEventArgs e)
        {
            var overlay = (FrameworkElement)sender;
            if (e.OriginalSource == overlay && overlay.TemplatedParent is DialogHost host && host.CloseOnClickAway)
            {
                // Click-away only clears IsOpen here; unlike the library, no DialogClosing event
                // is raised, so nothing can see or cancel the close.
                host.SetCurrentValue(IsOpenProperty, false);
            }
        }
    }
}
