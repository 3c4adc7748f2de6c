/*
 * Builds a dimmed progress overlay in code and places it in the owner window's root Grid, hidden
 * until Show is called. The constructor creates the controls once. UpdateStatus, Show and Hide
 * then change them through the window's dispatcher, so worker threads such as the rerun tasks can
 * call them. Progress values use a 0 to 100 scale.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace SMARTQC
{
    public class StartupLoader
    {
        private Border startupLoaderBorder;
        private TextBlock startupLoaderText;
        private ProgressBar startupLoaderProgress;
        private readonly Window ownerWindow;

        public StartupLoader(Window ownerWindow)
        {
            this.ownerWindow = ownerWindow;
            InitializeStartupLoader();
        }

        private void InitializeStartupLoader()
        {
            // Black at alpha 180 of 255 gives a translucent 400 by 120 panel, centred and
            // collapsed until Show.
            startupLoaderBorder = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(180, 0, 0, 0)),
                CornerRadius = new CornerRadius(10),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 400,
                Height = 120,
                Visibility = Visibility.Collapsed
            };

            var stackPanel = new Grid();
            // The star row holds the message text and takes the height left after the progress
            // bar's auto row.
            stackPanel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            stackPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            stackPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            startupLoaderText = new TextBlock
            {
                Text = "正在启动...",
                Foreground = Brushes.White,
                FontSize = 14,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 20, 0, 10)
            };
            Grid.SetRow(startupLoaderText, 0);

            startupLoaderProgress = new ProgressBar
            {
                Width = 350,
                Height = 20,
                Minimum = 0,
                Maximum = 100,
                Value = 0,
                Margin = new Thickness(0, 0, 0, 20)
            };
            Grid.SetRow(startupLoaderProgress, 1);

            stackPanel.Children.Add(startupLoaderText);
            stackPanel.Children.Add(startupLoaderProgress);

            startupLoaderBorder.Child = stackPanel;
            
            // Add to main container
            if (ownerWindow.Content is Grid mainContainer)
            {
                mainContainer.Children.Add(startupLoaderBorder);
            }
        }

        public void UpdateStatus(string message, double progress)
        {
            if (startupLoaderText != null && startupLoaderProgress != null)
            {
                // Invoke is synchronous, so the calling thread waits until the text and bar are
                // updated.
                ownerWindow.Dispatcher.Invoke(() => 
                {
                    startupLoaderText.Text = message;
                    startupLoaderProgress.Value = progress;
                });
            }
        }

        public void Show()
        {
            if (startupLoaderBorder != null)
            {
                ownerWindow.Dispatcher.Invoke(() => 
                {
                    startupLoaderBorder.Visibility = Visibility.Visible;
                });
            }
        }

        public void Hide()
        {
            if (startupLoaderBorder != null)
            {
                ownerWindow.Dispatcher.Invoke(() => 
                {
                    startupLoaderBorder.Visibility = Visibility.Collapsed;
                });
            }
        }
    }
}
