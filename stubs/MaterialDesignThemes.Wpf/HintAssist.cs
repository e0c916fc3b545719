// Stand-in for MaterialDesignThemes (MaterialDesignThemes.Wpf), which is not served here: only the members LineView calls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>Hint: grey text shown in a TextBox while it is empty.</summary>
    public static class HintAssist
    {
        public static readonly DependencyProperty HintProperty = DependencyProperty.RegisterAttached("Hint", typeof(object), typeof(HintAssist),
            new PropertyMetadata(null, OnHintChanged));

        public static object GetHint(DependencyObject element)
        {
            return element.GetValue(HintProperty);
        }

        public static void SetHint(DependencyObject element, object value)
        {
            element.SetValue(HintProperty, value);
        }

        private static void OnHintChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a TextBox gets a hint here, painted as its Background, which overwrites or
            // clears any local Background; the library draws the hint in its theme template
            // instead.
            if (d is TextBox textBox)
            {
                textBox.TextChanged -= OnTextChanged;
                textBox.TextChanged += OnTextChanged;
                OnTextChanged(textBox, null);
            }
        }

        private static void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = (TextBox)sender;
            if (string.IsNullOrEmpty(textBox.Text) && GetHint(textBox) != null)
            {
                var hint = new TextBlock { Text = GetHint(textBox).ToString(), Foreground = Brushes.Gray, Margin = new Thickness(2, 0, 0, 0) };
                textBox.Background = new VisualBrush(hint) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left };
            }
            else
            {
                textBox.ClearValue(Control.BackgroundProperty);
            }
        }
    }
}
