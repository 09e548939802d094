using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Torrimex.Navsuite.Applications.Common;
using Torrimex.Navsuite.Applications.Position;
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
      _pane = _window.Controls.OfType<PositionPaneForm>().Single();
      _menu = _pane.ApplicationMenu;
      _gps = Find<GPSPosition>(_pane);
      _sat = Find<SatStatus>(_pane);
    }

    public void Dispose()
    {
      _window.Close();
    }

    private static T Find<T>(Control parent) where T : Control
    {
      return parent.Controls.OfType<T>().Concat(parent.Controls.Cast<Control>().Select(Find<T>)).FirstOrDefault(c => c != null);
    }

    private string Gps(string label)
    {
      return _gps.Controls[label].Text;
    }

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
  }
}
