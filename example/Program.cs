using System;
using System.Drawing;
using System.Windows.Forms;
using Torrimex.Navsuite.Applications.Common;
using Torrimex.Navsuite.Applications.Position;
using Torrimex.Navsuite.ChannelManager.Channel;
using Torrimex.Navsuite.ClientChannelHandling;
using Torrimex.Navsuite.SetupProperties;

namespace Torrimex.Navsuite.Example
{
  /// <summary>
  /// Does the host's part: the settings, the channels, the Position application's pane and its
  /// menu in a window.
  /// </summary>
  public static class Program
  {
    private static readonly string[] ChannelNames = { "Vessel.Heading.Ground", "Vessel.Speed.Ground",
      "Vessel.Pos", "Nav.GPS.Quality", "Nav.GPS.HDOP", "Nav.LocalTime", "Nav.UTC", "Position.TDs", "GPS.Satellites" };

    [STAThread]
    private static void Main(string[] args)
    {
      Application.Run(new SingletonApplicationContext(CreateWindow(args)));
    }

    /// <summary>
    /// The window with the pane and its menu, as the host lays them out.
    /// </summary>
    public static Form CreateWindow(string[] args)
    {
      GlobalProperties.Instance.NavigationPhantomLoran = Array.IndexOf(args, "--phantom-loran") >= 0;
      foreach(string name in ChannelNames)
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
      return window;
    }
  }
}
