// Stand-in for HandyControl's NotifyIcon, written from SMARTQC MainWindow.xaml(.cs): hc:NotifyIcon with Text, Click (RoutedEventHandler), ContextMenu; code sets Visibility.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Markup;
using Forms = System.Windows.Forms;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    /// <summary>A tray icon shown while the element is loaded and its Visibility is Visible; left click raises Click, right click opens ContextMenu.</summary>
    public class NotifyIcon : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(NotifyIcon), new PropertyMetadata(""));
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NotifyIcon));

        private Forms.NotifyIcon icon;

        public NotifyIcon()
        {
            Loaded += (s, e) => Update();
            Unloaded += (s, e) => Update();
        }

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        public event RoutedEventHandler Click { add { AddHandler(ClickEvent, value); } remove { RemoveHandler(ClickEvent, value); } }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == VisibilityProperty || e.Property == TextProperty) Update();
        }

        private void Update()
        {
            if (!IsLoaded || Visibility != Visibility.Visible)
            {
                if (icon != null) { icon.Visible = false; icon.Dispose(); icon = null; }
                return;
            }
            if (icon == null)
            {
                icon = new Forms.NotifyIcon();
                // This stub has no Icon property and always shows the icon associated with the
                // running executable, falling back to the generic application icon, whereas
                // HandyControl's NotifyIcon takes its image from its Icon property.
                icon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Environment.ProcessPath) ?? System.Drawing.SystemIcons.Application;
                icon.MouseClick += OnMouseClick;
            }
            string text = Text ?? "";
            icon.Text = text.Length > 127 ? text.Substring(0, 127) : text;
            icon.Visible = true;
        }

        private void OnMouseClick(object sender, Forms.MouseEventArgs e)
        {
            if (e.Button == Forms.MouseButtons.Left) RaiseEvent(new RoutedEventArgs(ClickEvent, this));
            else if (e.Button == Forms.MouseButtons.Right && ContextMenu != null)
            {
                ContextMenu.Placement = PlacementMode.MousePoint;
                ContextMenu.IsOpen = true;
                // the menu must own the foreground to close when the user clicks elsewhere
                HwndSource source = PresentationSource.FromVisual(ContextMenu) as HwndSource;
                if (source != null) SetForegroundWindow(source.Handle);
            }
        }

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
