/*
 * Tests drive the Position window the way the start does. Open builds it with
 * Program.CreateWindow, runs it under a SingletonApplicationContext and finds the pane, its menu
 * and the GPS and satellite views in the control tree. Most tests feed frames through a
 * GpsReceiver and read label texts back. Dispose closes the window after each test. Updates that
 * arrive from a timer or another thread are awaited by pumping the message loop.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Torrimex.Navsuite.Applications.Common;
using Torrimex.Navsuite.Applications.Position;
using Torrimex.Navsuite.Devices;
using Torrimex.Navsuite.Example;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.UI;
using Torrimex.Widgets;
using Xunit;

namespace Torrimex.Navsuite.Tests
{
  /// <summary>
  /// Each test opens the window as the start does and closes it after.
  /// </summary>
  public sealed class PositionTests : IDisposable
  {
    /// <summary>
    /// Set by Open, which each test calls first; Dispose relies on _window being set.
    /// </summary>
    private Form _window;
    private PositionPaneForm _pane;
    private GPSPosition _gps;
    private SatStatus _sat;
    private MenuControl _menu;

    private void Open(params string[] args)
    {
      _window = Program.CreateWindow(args);
      new SingletonApplicationContext(_window);
      _window.Show();
      // Single throws unless the window holds exactly one pane.
      _pane = _window.Controls.OfType<PositionPaneForm>().Single();
      _menu = _pane.ApplicationMenu;
      _gps = Find<GPSPosition>(_pane);
      _sat = Find<SatStatus>(_pane);
    }

    public void Dispose()
    {
      _window.Close();
    }

    /// <summary>
    /// Checks the direct children of type T first, then searches each child's subtree in turn.
    /// Select is lazy, so the search stops at the first match. It returns null where no control of
    /// type T exists.
    /// </summary>
    private static T Find<T>(Control parent) where T : Control
    {
      return parent.Controls.OfType<T>().Concat(parent.Controls.Cast<Control>().Select(Find<T>)).FirstOrDefault(c => c != null);
    }

    private string Gps(string label)
    {
      // Controls[label] looks the child up by its Name.
      return _gps.Controls[label].Text;
    }

    /// <summary>
    /// The cast throws if the named menu control is not a Button.
    /// </summary>
    private void Click(string button)
    {
      ((Button)_menu.Controls[button]).PerformClick();
    }

    [Fact]
    public void PaneOpensOnPlaceholdersInTheDayThemeWithItsMenu()
    {
      Open();
      Assert.Equal("--°--.---'-", Gps("lblLat"));
      Assert.Equal("--:--", Gps("lblTime"));
      Assert.Equal("Datum: WGS84", Gps("lblDatum"));
      Theme day = ThemeController.GetTheme(UIMode.Day);
      Assert.Equal(day.GetColor("PositionApplicationForeColor"), _gps.Controls["lblLat"].ForeColor);
      Assert.Equal(day.GetColor("PositionApplicationBackColor"), _sat.BackColor);
      Assert.Equal("GPS", _menu.GetButton("MainPanel", "btnGpsTds").AdditionalButtonText);

      Click("btnSatInfo");
      Assert.True(_sat.Visible);
      Assert.False(_gps.Visible);
      Assert.Equal(new[] { "Sat", "Signal", "Status", "Azimuth", "Elevation" },
        Enumerable.Range(0, 5).Select(col => _sat.Controls["col" + col].Text));
      Assert.Equal("HDOP: --", _sat.Controls["lblHDOP"].Text);

      Click("btnPosition");
      Assert.True(_gps.Visible);
      Assert.NotNull(_menu.Controls["btnSatInfo"]);
    }

    /// <summary>
    /// Each entry reads flag, status, number, signal, azimuth, elevation. The test expects only the
    /// entries flagged 1, sorted by number: 12, 3 and 25 become 3, 12 and 25, and the Searching
    /// entry 7 is left out.
    /// </summary>
    private const string Satellites = "GPS.Satellites=1,Tracking,12,45,310,62;1,Tracking,3,41,45,30;"
      + "0,Searching,7,0,0,0;1,Tracking,25,38,200,15";

    // The receiver's stand-in writes the channels, a frame each call.
    private static GpsReceiver Receiver(params string[] feed)
    {
      // Each argument is one line of the feed; the tests put an empty string between frames.
      return new GpsReceiver(feed);
    }

    [Fact]
    public void GpsReadoutShowsTheChannels()
    {
      Open();
      Receiver("Vessel.Pos=47.6062,-122.3321", "Vessel.Speed.Ground=6.44", "Vessel.Heading.Ground=87.5",
        "Nav.GPS.Quality=3D", "Nav.LocalTime=2014-05-06 12:30:00").WriteNextFrame();
      // 0.6062 × 60 = 36.372 minutes, so 47.6062 becomes 47°36.372'N. The negative longitude gives
      // W, and 0.3321 × 60 = 19.926.
      Assert.Equal("47°36.372'N", Gps("lblLat"));
      Assert.Equal("122°19.926'W", Gps("lblLon"));
      Assert.Equal("6.4 kn", Gps("lblSOGValue"));
      Assert.Equal("87.5", Gps("lblCOGValue"));
      Assert.Equal("GPS Fix Mode: 3D", Gps("lblFixMode"));
      Assert.Equal("Datum: WGS84", Gps("lblDatum"));
      Assert.Equal("12:30", Gps("lblTime"));
      Assert.Equal("05/06/2014", Gps("lblDate"));
    }

    [Fact]
    public void TdsShowWithTheirGriAndTheButtonTogglesToGps()
    {
      // The first frame's TDs are empty, so the datum line shows the GRI placeholder.
      Open("--phantom-loran");
      GpsReceiver receiver = Receiver("Vessel.Pos=47.6062,-122.3321", "Position.TDs=", "",
        "Position.TDs=27123.4,41234.5,9960", "", "Position.TDs=");
      receiver.WriteNextFrame();
      Assert.Equal("TDs", _menu.GetButton("MainPanel", "btnGpsTds").AdditionalButtonText);
      Assert.Equal("GRI: ----", Gps("lblDatum"));
      Assert.Equal("--°--.---'-", Gps("lblLat"));

      receiver.WriteNextFrame();
      Assert.Equal("27123.4", Gps("lblLat"));
      Assert.Equal("41234.5", Gps("lblLon"));
      Assert.Equal("GRI: 9960", Gps("lblDatum"));

      // No new frame is written here; the GPS view shows the position kept from the first frame.
      Click("btnGpsTds");
      Assert.Equal("GPS", _menu.GetButton("MainPanel", "btnGpsTds").AdditionalButtonText);
      Assert.Equal("47°36.372'N", Gps("lblLat"));
      Assert.Equal("Datum: WGS84", Gps("lblDatum"));

      Click("btnGpsTds");
      receiver.WriteNextFrame();
      Assert.Equal("GRI: ----", Gps("lblDatum"));
      // The longitude placeholder has three degree digits, against two for latitude.
      Assert.Equal("---°--.---'-", Gps("lblLon"));
    }

    [Fact]
    public void SatellitePageListsTheValidSatellitesByNumber()
    {
      Open();
      Click("btnSatInfo");
      GpsReceiver receiver = Receiver(Satellites, "Nav.GPS.HDOP=0.9", "", "GPS.Satellites=1,Lost,30,10,5,2", "",
        Satellites, "Nav.GPS.HDOP=1.5", "", "GPS.Satellites=1,Lost,30,10,5,2");
      receiver.WriteNextFrame();
      Assert.Equal(new[] { "3 41 Tracking 45° 30°", "12 45 Tracking 310° 62°", "25 38 Tracking 200° 15°" },
        Enumerable.Range(0, 3).Select(Row));
      Assert.Equal("HDOP: 0.9", _sat.Controls["lblHDOP"].Text);

      receiver.WriteNextFrame();
      // Rows that the new, shorter list does not fill come back as empty strings.
      Assert.Equal(new[] { "30 10 Lost 5° 2°", "", "" }, Enumerable.Range(0, 3).Select(Row));

      // Updates from another thread wait for the UI thread; each still shows its own satellites.
      string rowWithHdop = null;
      // The handler keeps the first Row(0) seen once HDOP reads 1.5. That row must hold the third
      // frame's satellites, not the fourth's single Lost entry.
      _sat.Controls["lblHDOP"].TextChanged += (sender, e) => rowWithHdop = rowWithHdop ?? (_sat.Controls["lblHDOP"].Text == "HDOP: 1.5" ? Row(0) : null);
      Thread writer = new Thread(() => { receiver.WriteNextFrame(); receiver.WriteNextFrame(); });
      writer.Start();
      // Join returns while the writer's updates may still be queued for the UI thread, so the
      // messages are pumped afterwards.
      writer.Join();
      PumpMessagesUntil(() => rowWithHdop != null);
      Assert.Equal("3 41 Tracking 45° 30°", rowWithHdop);
    }

    // Runs the UI thread's queued updates until done is true, for at most five seconds.
    private static void PumpMessagesUntil(Func<bool> done)
    {
      // done is checked before each DoEvents. On timeout the method returns without throwing, and
      // the assertion that follows fails.
      for(DateTime end = DateTime.Now.AddSeconds(5); !done() && DateTime.Now < end; Thread.Sleep(50))
        Application.DoEvents();
    }

    private string Row(int row)
    {
      // With false, Find searches only direct children; cells that are not found are skipped. Trim
      // turns a row of empty cells into "".
      Control[] cells = Enumerable.Range(0, 5).SelectMany(col => _sat.Controls.Find("row" + row + "col" + col, false)).ToArray();
      return string.Join(" ", cells.Select(c => c.Text)).Trim();
    }

    [Fact]
    public void TimeFormatSettingLaysTheTimeOutAgainAndTheNextRefreshFollowsIt()
    {
      Open();
      Receiver("Nav.LocalTime=2014-05-06 12:30:00").WriteNextFrame();
      Assert.Equal("12:30", Gps("lblTime"));
      _gps.Refresh();
      // After a refresh, no resize is pending.
      Assert.False(_gps.CallResize);

      // Checking the window's only CheckBox sets CallResize until the next refresh lays the time
      // out again.
      _window.Controls.OfType<CheckBox>().Single().Checked = true;
      Assert.True(_gps.CallResize);
      // The refresh timer's update reaches the UI thread through the application context.
      PumpMessagesUntil(() => Gps("lblTime") == "12:30 PM");
      Assert.Equal("12:30 PM", Gps("lblTime"));
      Assert.False(_gps.CallResize);
    }

    [Fact]
    public void HiddenPaneTakesNoWritesUntilShownAgain()
    {
      Open();
      GpsReceiver receiver = Receiver("Nav.GPS.HDOP=0.9", "", "Nav.GPS.HDOP=1.2");
      _pane.Hide();
      receiver.WriteNextFrame();
      // The frame written while the pane is hidden is dropped; it is not queued for later. After
      // Show, the next frame shows 1.2, never 0.9.
      Assert.Equal("HDOP: --", _sat.Controls["lblHDOP"].Text);

      _pane.Show();
      Click("btnSatInfo");
      receiver.WriteNextFrame();
      Assert.Equal("HDOP: 1.2", _sat.Controls["lblHDOP"].Text);
    }
  }
}
