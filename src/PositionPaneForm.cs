/*
 * Hosts two views that fill the same area, a position display and a satellite status table, with
 * only one shown at a time. The controller pushes formatted text through UpdateGPS and
 * UpdateSatInfo; when called off the UI thread, such as from the controller's timer, these hand
 * the work to SingletonApplicationContext.Invoke. GPSVisible tells the controller which view is
 * shown. Page switches also change the menu panel, and Dispose hands cleanup to the controller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using AppController = Torrimex.Navsuite.Applications.Common.AppController;
using Theme = Torrimex.Widgets.Theme;
using ThemeController = Torrimex.Widgets.ThemeController;

using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.SetupProperties;
using Torrimex.Navsuite.Applications.Common;
using Torrimex.Toolkit.LanguageTranslation;


namespace Torrimex.Navsuite.Applications.Position
{
  /// <summary>
  /// Position Form.
  /// </summary>
#pragma warning disable 1591
	public sealed class PositionPaneForm : PaneBaseControl
	{
		//delegate
    private delegate void UpdateGPSDelegate(string latText, string lonText,
      string SOGtext, string timeOfDayText,
      string COGText, string monthDayYearText,
      string gsaFixMode, string datum);

    /// <summary>
    /// Delegates for marshalling the two update calls to the UI thread.
    /// </summary>
    private delegate void UpdateSatInfoDelegate(List<SatelliteInfo> satInfoList, string prHDOP);

    private GPSPosition _GPS;
    private SatStatus _satStatus;

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// The controller uses this to choose the position or satellite update; false means the
    /// satellite page is shown.
    /// </summary>
    public bool GPSVisible
    {
      get { return _GPS.Visible; }
    }

    public PositionPaneForm()
		{
	    InitializeComponent();

      Name = "PositionForm";


      _GPS = new GPSPosition();
      _satStatus = new SatStatus();

      // Both views sit at the same location, so the page methods hide one and show the other.
      pnlPane.Controls.Add(_GPS);
      pnlPane.Controls.Add(_satStatus);

      SetLayout();

     _GPS.SetBottomLabels(LT.Get("SOG"), LT.Get("COG")); 

     _satStatus.SetColLabels(LT.Get("_SatCol1"),
                            LT.Get("_SatCol2"),
                            LT.Get("_SatCol3"),
                            LT.Get("_SatCol4"),
                            LT.Get("_SatCol5"));

     // Registers attributed handlers such as OnTimeFormatChanged with the event mediator.
     EventMediatorFacade.Subscribe(this, true);
		}

#pragma warning restore 1591
    /// <summary>
    /// Cleanup always leaves the pane on the position page.
    /// </summary>
    public override void Cleanup()
    {
      GoToPositionPage();
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize( e );
      SetLayout();
    }

    private void SetLayout()
    {
      // Null checks guard resizes that may occur before the constructor creates the views.
      if(_GPS != null)
      {
        _GPS.Location = AvailableRegion.Location;
        _GPS.Size =  AvailableRegion.Size;
      }

      if(_satStatus != null)
      {
        _satStatus.Location = AvailableRegion.Location;
        _satStatus.Size =  AvailableRegion.Size;
      }
    }
    protected override SharedLocalModules.UIMode PaneMode
    {
      get
      {
        return SharedLocalModules.UIMode.Day;
      }
    }

	  /// <summary>
	  /// Checks InvokeRequired on the position view; off the UI thread the same arguments are
	  /// passed through UpdateGPSDelegate.
	  /// </summary>
	  public void UpdateGPS(string latText,          string lonText,
                          string SOGtext,        string timeOfDayText,
                          string COGText,        string monthDayYearText,
                          string gsaFixMode,     string datum)
    {
      if(_GPS.InvokeRequired)
      {
        UpdateGPSDelegate del = new UpdateGPSDelegate(UpdateGPSValues);
        SingletonApplicationContext.Invoke(del, false, new Object [] {latText, lonText, SOGtext, timeOfDayText, COGText, monthDayYearText, gsaFixMode, datum} );
      }
      else
      {
        UpdateGPSValues(latText, lonText, SOGtext, timeOfDayText, COGText, monthDayYearText, gsaFixMode, datum);
      }
    }

    private void UpdateGPSValues(string latText,          string lonText,
                          string SOGtext,        string timeOfDayText,
                          string COGText,        string monthDayYearText,
                          string gsaFixMode,     string datum)
    {
        _GPS.UpdateTop( latText, lonText);
        _GPS.UpdateBottom( SOGtext, timeOfDayText, COGText, monthDayYearText);
        _GPS.UpdateMiddle( gsaFixMode, datum);
        // Refresh redraws at once rather than waiting for the next paint.
        _GPS.Refresh();
    }

	  public void UpdateSatInfo( List<SatelliteInfo> satInfoList, string prHDOP)
    {
      if(_satStatus.InvokeRequired)
      {
        UpdateSatInfoDelegate del = new UpdateSatInfoDelegate(UpdateSatInfoValues);
        SingletonApplicationContext.Invoke(del, false, new Object [] {satInfoList, prHDOP} );
      }
      else
      {
        UpdateSatInfoValues(satInfoList, prHDOP);
      }
    }

    /// <summary>
    /// The list is sorted in place by satellite number, then written from row 0. For numbers 14, 3
    /// and 22 the rows become 3, 14, 22.
    /// </summary>
    private void UpdateSatInfoValues(List<SatelliteInfo> satInfoList, string prHDOP)
    {
      satInfoList.Sort(CompareSatelliteInfos);

      // Clearing first keeps rows from an earlier, longer list from staying on screen.
      _satStatus.ClearTable();

      for(int iter = 0; iter < satInfoList.Count; iter++)
      {
        _satStatus.UpdateSatInfo(iter, satInfoList[iter].SatNumber, satInfoList[iter].Signal,
          satInfoList[iter].Status, satInfoList[iter].Azimuth, satInfoList[iter].Elevation);
      }

      _satStatus.UpdateHDOP(prHDOP);

      _satStatus.Refresh();
      // DoEvents processes pending messages so the redraw shows without waiting for the next
      // message loop pass.
      System.Windows.Forms.Application.DoEvents();
    }

    /// <summary>
    /// Returns 1, -1 or 0 by satellite number, giving ascending order with equal numbers left in
    /// any order.
    /// </summary>
    private static int CompareSatelliteInfos(SatelliteInfo sat1, SatelliteInfo sat2)
    {
      if(sat1.SatNumber > sat2.SatNumber)
        return 1;
      if(sat1.SatNumber < sat2.SatNumber)
        return -1;
      return 0;
    }

	  internal void GoToSatInfoPage()
    {
      _GPS.Hide();
      _satStatus.Show();
      // Switching the menu panel keeps the menu buttons in step with the shown page.
      ApplicationMenu.SetCurrentPanel("SatInfoPanel");
      // to force an update regardless of when it was last updated
      _satStatus.Refresh();
    }

	  internal void GoToPositionPage()
    {
      _satStatus.Hide();
      _GPS.Show();
      ApplicationMenu.SetCurrentPanel("MainPanel");
      // to force an update regardless of when it was last updated
      _GPS.Refresh();
    }

#pragma warning restore 1591
    /// <summary>
    /// Event handler method for Time Format changes
    /// </summary>
    [Torrimex.Navsuite.EventMediatorInterface.EventHandlerAttribute(typeof(SystemTimeFormatChangedEventArgs))]
    void OnTimeFormatChanged(TimeFormat newFormat)
    {
        // Only sets the flag on the position view; the handler is found through the attribute and
        // the mediator subscription made in the constructor.
        _GPS.CallResize=true;
    }

    protected override void RefreshTheme()
    {
      base.RefreshTheme();
      // The position view background is set to black, while the satellite table uses the theme
      // background colour.
      Color backColour = _currentTheme.GetColor("PositionApplicationBackColor");
      Color foreColour = _currentTheme.GetColor("PositionApplicationForeColor");
      _GPS.BackColor = Color.Black;
      _GPS.ForeColor = foreColour;
      _satStatus.BackColor = backColour;
      _GPS.SetLabelColors(foreColour, foreColour);
      _GPS.SetTextColors(foreColour, foreColour, foreColour, foreColour, foreColour, foreColour, foreColour, foreColour);

      Font labelFont = new Font("Verdana", 6.0f);
      _GPS.SetLabelFonts(labelFont, labelFont);
      Font textFont = new Font("Verdana", 6.0f);
      _GPS.SetTextFonts(textFont, textFont, textFont, textFont, textFont, textFont, textFont, textFont);
      _satStatus.SetColors(foreColour, foreColour, foreColour);
      _satStatus.FontHeader = labelFont;
    }

    public override void ActivatePane()
    {
      // Re-applies the GPS/TDs mode and button text each time the pane becomes active.
      PositionController controller = Controller as PositionController;
      if(controller != null)
        controller.InitializeButtons();
      base.ActivatePane();
    }

    public override void DeactivatePane()
    {
      base.DeactivatePane();
    }

    protected override MenuIndicatorMode UseMenuIndicator()
    {
      return MenuIndicatorMode.Graphic;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if(components != null)
        {
          components.Dispose();
          // The controller is cleaned only inside this block, so detaching channels depends on
          // components being non-null, which InitializeComponent ensures.
          PositionController controller = Controller as PositionController;
          if(controller != null)
          {
            controller.Clean();
          }
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }
    #endregion
  }
}
