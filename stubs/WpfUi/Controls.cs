// Stand-in for the WPF UI library: plain WPF controls with the members the launcher's pages use,
// mapped to the library's XAML namespace.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using Wpf.Ui.Common;

[assembly: XmlnsDefinition("http://schemas.lepo.co/wpfui/2022/xaml", "Wpf.Ui.Controls")]

namespace Wpf.Ui.Common {
  public enum ControlAppearance { Info, Success, Danger }
}

namespace Wpf.Ui.Common.Interfaces {
  public interface INavigableView<out T> {
    T ViewModel { get; }
  }
}

namespace Wpf.Ui.Controls {
  public class UiPage : Page { }

  public class MessageBox : Window { }

  public class AutoSuggestBox : TextBox { }

  public class SymbolIcon : TextBlock {
    public SymbolIcon() { Text = "⧉"; }
  }

  // Shows its title and message for Timeout milliseconds.
  public class Snackbar : ContentControl {
    public string Title { get; set; } = "";
    public string Message { get; set; } = "";
    public ControlAppearance Appearance { get; set; }
    public int Timeout { get; set; } = 3000;

    public Snackbar() { Visibility = Visibility.Collapsed; }

    public void Show() {
      Content = new TextBlock { Text = $"[{Appearance}] {Title}\n{Message}", TextWrapping = TextWrapping.Wrap };
      Visibility = Visibility.Visible;
      var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(Timeout) };
      timer.Tick += (_, _) => {
        timer.Stop();
        Visibility = Visibility.Collapsed;
      };
      timer.Start();
    }
  }
}
