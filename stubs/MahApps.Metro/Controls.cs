// Stand-in for MahApps.Metro's controls, which no registry here serves: a plain window with a
// commands strip, the commands list and a busy indicator, written from what SQX's views use.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A Window whose RightWindowCommands stand at its top right, above its content. Its border
    /// and the commands strip take the accent brush, and its background the theme's.
    /// </summary>
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty RightWindowCommandsProperty =
            DependencyProperty.Register("RightWindowCommands", typeof(WindowCommands), typeof(MetroWindow));

        public WindowCommands RightWindowCommands
        {
            get { return (WindowCommands)GetValue(RightWindowCommandsProperty); }
            set { SetValue(RightWindowCommandsProperty, value); }
        }

        public MetroWindow()
        {
            var frame = new FrameworkElementFactory(typeof(Border));
            frame.SetResourceReference(Border.BorderBrushProperty, ThemeManager.AccentBrushKey);
            frame.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            frame.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));

            var strip = new FrameworkElementFactory(typeof(Border));
            strip.SetResourceReference(Border.BackgroundProperty, ThemeManager.AccentBrushKey);
            strip.SetValue(DockPanel.DockProperty, Dock.Top);
            var commands = new FrameworkElementFactory(typeof(ContentPresenter));
            commands.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            commands.SetBinding(ContentPresenter.ContentProperty,
                new Binding("RightWindowCommands") { RelativeSource = RelativeSource.TemplatedParent });
            strip.AppendChild(commands);

            var content = new FrameworkElementFactory(typeof(AdornerDecorator));
            content.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            var dock = new FrameworkElementFactory(typeof(DockPanel));
            dock.AppendChild(strip);
            dock.AppendChild(content);
            frame.AppendChild(dock);

            Template = new ControlTemplate(typeof(MetroWindow)) { VisualTree = frame };
            SetResourceReference(BackgroundProperty, ThemeManager.ThemeBackgroundKey);
        }
    }

    /// <summary>
    /// The buttons of a window's commands strip, side by side.
    /// </summary>
    public class WindowCommands : ItemsControl
    {
        static WindowCommands()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var template = new ItemsPanelTemplate(panel);
            template.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(WindowCommands), new FrameworkPropertyMetadata(template));
        }
    }

    /// <summary>
    /// A busy indicator: it shows a running bar while IsActive is true and nothing otherwise.
    /// </summary>
    public class ProgressRing : Control
    {
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(ProgressRing),
                new FrameworkPropertyMetadata(false, OnIsActiveChanged));

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public ProgressRing()
        {
            var bar = new FrameworkElementFactory(typeof(ProgressBar));
            bar.SetValue(ProgressBar.IsIndeterminateProperty, true);
            bar.SetResourceReference(ProgressBar.ForegroundProperty, ThemeManager.AccentBrushKey);
            Template = new ControlTemplate(typeof(ProgressRing)) { VisualTree = bar };
            Visibility = Visibility.Hidden;
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProgressRing)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
