using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Torrimex.Navsuite.Applications.Common;
using Torrimex.Navsuite.Applications.Position;
using Torrimex.Navsuite.ChannelManager.Channel;
using Torrimex.Navsuite.ClientChannelHandling;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Devices;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.SetupProperties;

namespace Torrimex.Navsuite.Example
{
  /// <summary>
  /// Does the host's part: the settings, the channels, the GPS receiver, and the Position
  /// application's pane and its menu in a window, with the host's time-format setting.
  /// </summary>
  public static class Program
  {
    [STAThread]
    private static void Main(string[] args)
    {
      Form window = CreateWindow(args);
      // The first argument, where it is not an option, is the receiver's feed file.
      if(args.Length > 0 && !args[0].StartsWith("--"))
      {
        GpsReceiver receiver = new GpsReceiver(File.ReadLines(args[0]));
        window.Shown += delegate { receiver.Start(); };
      }
      Application.Run(new SingletonApplicationContext(window));
    }

    /// <summary>
    /// The window with the pane and its menu, as the host lays them out.
    /// </summary>
    public static Form CreateWindow(string[] args)
    {
      GlobalProperties.Instance.NavigationPhantomLoran = Array.IndexOf(args, "--phantom-loran") >= 0;
      GlobalProperties.Instance.TimeFormat = TimeFormat.TwentyFourHour;
      foreach(string name in GpsReceiver.ChannelNames)
        ClientChannelHandler.Instance.ClientChannels[name] = new Channel();

      PositionApplication application = new PositionApplication();
      application.Initialise();
      PaneBaseControl pane = application.LoadPane(new ChangePaneContentsEventArgs());

      Form window = new Form();
      window.Text = "Position";
      window.ClientSize = new Size(480, 360);
      pane.Dock = DockStyle.Fill;
      pane.ApplicationMenu.Dock = DockStyle.Bottom;
      window.Controls.Add(pane);
      window.Controls.Add(pane.ApplicationMenu);

      // The host's own time-format setting, beside the pane.
      CheckBox twelveHour = new CheckBox();
      twelveHour.Text = "12-hour time";
      twelveHour.Dock = DockStyle.Top;
      twelveHour.CheckedChanged += delegate
      {
        GlobalProperties.Instance.TimeFormat = twelveHour.Checked ? TimeFormat.TwelveHour : TimeFormat.TwentyFourHour;
        EventMediatorFacade.Publish(new SystemTimeFormatChangedEventArgs(GlobalProperties.Instance.TimeFormat));
      };
      window.Controls.Add(twelveHour);
      return window;
    }
  }
}
