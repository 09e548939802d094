/*
 * Feeds live navigation channel values to the position pane as formatted text, switching between a
 * latitude/longitude view and a time-difference (TDs) view, and feeds a satellite table to the
 * pane's second page. Nine channel observers are created first, then attached to the client
 * channels while the pane is visible and detached when it is hidden. Channel-change events and a
 * one-second timer both call DoGPSUpdate or DoSatStatusUpdate, chosen by which page the pane
 * shows. The pane's Dispose calls Clean, which unwires the observers and detaches them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using Torrimex.Navsuite.ClientChannels;
using Torrimex.Navsuite.ClientChannelHandling;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Common.UI;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using Torrimex.Navsuite.ChannelManager.Channel;
using Torrimex.Navsuite.SetupProperties;
using Torrimex.Navsuite.UI;
using Torrimex.Navsuite.Applications.Common;
using Torrimex.Navsuite.Geo;
using Torrimex.Toolkit.LanguageTranslation;
using UnitConversion = Torrimex.Navsuite.Common.UnitConversion;


namespace Torrimex.Navsuite.Applications.Position
{
    public sealed class PositionController : ControllerBase
    {
      #region ChannelNames
      /// <summary>
      /// Each name is both the key into _observers and the name looked up in ClientChannelHandler's
      /// channel collection, so a name must match a channel for its observer to receive values.
      /// </summary>
      private const string COG = "Vessel.Heading.Ground";
      private const string SOG = "Vessel.Speed.Ground";
      private const string POSITION = "Vessel.Pos";
	    private const string NUM_SATELLITES = "Nav.GPS.NumSatellites";
      private const string GPS_QUALITY = "Nav.GPS.Quality";
      private const string HDOP = "Nav.GPS.HDOP";
      private const string LocalTime = "Nav.LocalTime";
      private const string UTC = "Nav.UTC";
      private const string TDs = "Position.TDs";
      private const string Sat = "GPS.Satellites";
      #endregion

      private PositionPaneForm _pane;
      /// <summary>
      /// False selects the TDs view and true the latitude/longitude view; InitializeButtons sets it
      /// from GlobalProperties and DoGpsTDs flips it.
      /// </summary>
      private bool GPS = false; // default to TDs


      /// <summary>
      /// With no SynchronizingObject set, Elapsed runs on a thread-pool thread, which is why the
      /// pane's update methods marshal to the UI thread.
      /// </summary>
      private System.Timers.Timer _refreshTimer = new System.Timers.Timer();

	    public PositionController(PositionPaneForm pane, PositionApplication app)
		{
  	    // The order below matters: _observers must exist before DoGPSUpdate and
  	    // SubscribeToTheChannels index into it.
  	    EventMediatorFacade.Subscribe(this, false);
      	_pane = pane;
        setUpObservers();
        // With useDefaults true only the time and date are read from a channel; every other field
        // shows its translated default text.
        DoGPSUpdate(true);

        // The timer redraws once per second (1000 ms) even when no channel raises a change.
        _refreshTimer.Interval = 1000;
        _refreshTimer.Elapsed += new System.Timers.ElapsedEventHandler(_refreshTimer_Elapsed);

        _pane.VisibleChanged += new EventHandler(_pane_VisibleChanged);
        SubscribeToTheChannels();
      }

      private void SubscribeToTheChannels()
      {
        // The _Subscribed flag makes repeated calls, such as several VisibleChanged events, attach
        // each observer only once.
        if( !_Subscribed )
        {
          SubscribeToChannel(COG, _observers[COG]); 
          SubscribeToChannel(SOG, _observers[SOG]);
          SubscribeToChannel(POSITION, _observers[POSITION]);
          SubscribeToChannel(GPS_QUALITY, _observers[GPS_QUALITY]);
          SubscribeToChannel(HDOP, _observers[HDOP]);
          SubscribeToChannel(LocalTime, _observers[LocalTime]);
          SubscribeToChannel(UTC, _observers[UTC]);
          SubscribeToChannel(TDs, _observers[TDs]);
          SubscribeToChannel(Sat, _observers[Sat]);
          _Subscribed = true;
          // The timer starts only after all observers are attached, so the first tick can read
          // channel values.
          _refreshTimer.Start();
        }
      }

      private void UnsubscribeToTheChannels()
      {
        if(_Subscribed)
        {
          // Stopping the timer first stops periodic redraws before the observers are detached.
          _refreshTimer.Stop();
          _Subscribed = false;
          UnSubscribeToChannel(COG, _observers[COG]);
          UnSubscribeToChannel(SOG, _observers[SOG]);
          UnSubscribeToChannel(POSITION, _observers[POSITION]);
          UnSubscribeToChannel(GPS_QUALITY, _observers[GPS_QUALITY]);
          UnSubscribeToChannel(HDOP, _observers[HDOP]);
          UnSubscribeToChannel(LocalTime, _observers[LocalTime]);
          UnSubscribeToChannel(UTC, _observers[UTC]);
          UnSubscribeToChannel(TDs, _observers[TDs]);
          UnSubscribeToChannel(Sat, _observers[Sat]);
        }
      }

      /// <summary>
      /// A hidden pane detaches from the channels and stops the timer; becoming visible again
      /// reattaches and restarts it.
      /// </summary>
      void _pane_VisibleChanged(object sender, EventArgs e)
      {
        // disposing me
        if( _pane.Disposing )
          return;
        if(_pane.Visible)
          SubscribeToTheChannels();
        else
          UnsubscribeToTheChannels();
      }

      /// <summary>
      /// Called on every pane activation, so a mode chosen with the toggle button is reset to the
      /// one derived from the NavigationPhantomLoran setting.
      /// </summary>
      public void InitializeButtons()
      {
        // we are only in TDs mode if we are phantom navsuite
        GPS = !GlobalProperties.Instance.NavigationPhantomLoran;

        string toSet = GPS ? "_gps" : "_tds";
        SetGPSTDsButton(toSet);
      }

      public override void SetUpApplicationMenu(MenuController menuController)
      {
        // GetMenu receives the handlers in the order GetApplicationMenuDelegates builds them; the
        // menu starts on MainPanel with the position page shown.
        _pane.ApplicationMenu = menuController.GetMenu(ApplicationMenu.Position, GetApplicationMenuDelegates());
        _pane.ApplicationMenu.SetCurrentPanel("MainPanel");
        _pane.GoToPositionPage();
        _pane.ApplicationMenu.Available      = _pane.Available;

        // setup buttons for Navigation navigation type or phantom
        InitializeButtons();
      }

      /// <summary>
      /// Return the list of delegates for the menu 
      /// </summary>
      /// <returns></returns>
      private ArrayList GetApplicationMenuDelegates()
      {
        // Order is sat info, position, GPS/TDs toggle.
        ArrayList delegates = new ArrayList();
        delegates.Add(new MultiChangedEventHandler(DoGoToSatInfo));
        delegates.Add(new MultiChangedEventHandler(DoGoToPosition));
        delegates.Add(new MultiChangedEventHandler(DoGpsTDs));
        return delegates;
      }

      /// <summary>
      /// set the bottom right menu button GPS/TDs button
      /// </summary>
      /// <param name="toSet"></param>
      private void SetGPSTDsButton(string toSet)
      {
        // If the menu has no such button, the flag still changes but no button text is set.
        MultiButton btnGpsTds = _pane.ApplicationMenu.GetButton("MainPanel", "btnGpsTds");
        if(btnGpsTds != null)
        {
          btnGpsTds.DomainData = toSet;
          btnGpsTds.AdditionalButtonText = LT.Get(toSet);
        }
      }

      private void DoGpsTDs(object sender, MultiChangedEventArgs e)
      {
        // Flipping the flag, relabelling the button and redrawing with live values keeps the
        // button text and displayed fields in the same mode.
        GPS = !GPS;

        string toSet = GPS ? "_gps" : "_tds";
        SetGPSTDsButton(toSet);

        _pane.GoToPositionPage();
        DoGPSUpdate(false);
      }

      private void DoGoToSatInfo(object sender, MultiChangedEventArgs e)
      {
        _pane.GoToSatInfoPage();
        DoSatStatusUpdate();
      }

      private void DoGoToPosition(object sender, MultiChangedEventArgs e)
      {
        _pane.GoToPositionPage();
        DoGPSUpdate(false);
      }


      /// <summary>
      /// Unwire all events before disposing.
      /// </summary>
      public void Clean()
      {
        // Handlers are removed before the observers are detached; the UTC observer has no handler
        // to remove.
        if(_observers != null)
        {
          _observers[ COG ].ChannelChanged -= new EventHandler( GPSChanged );
          _observers[ SOG ].ChannelChanged -= new EventHandler( GPSChanged );
          _observers[ POSITION ].ChannelChanged -= new EventHandler( GPSChanged );
          _observers[ GPS_QUALITY ].ChannelChanged -= new EventHandler( GPSChanged );
          _observers[ HDOP ].ChannelChanged -= new EventHandler( OnSatStatusChanged );
          _observers[ LocalTime ].ChannelChanged -= new EventHandler( GPSChanged );
          _observers[ TDs ].ChannelChanged -= new EventHandler( GPSChanged );
          _observers[ Sat ].ChannelChanged -= new EventHandler( OnSatStatusChanged );
        }
        UnsubscribeToTheChannels();
      }


      private void setUpObservers()
      {
        // Capacity 9 matches the nine channels added below.
        _observers = new Dictionary<string, ApplicationChannelObserver>(9);

        _observers.Add( COG,          new ApplicationChannelObserver() );
        _observers.Add( SOG,          new ApplicationChannelObserver() );
        _observers.Add( POSITION,     new ApplicationChannelObserver() );
        _observers.Add( GPS_QUALITY,  new ApplicationChannelObserver() );
        _observers.Add( HDOP,         new ApplicationChannelObserver() );
        _observers.Add( LocalTime,    new ApplicationChannelObserver() );
        _observers.Add( UTC,          new ApplicationChannelObserver() );
        _observers.Add( TDs /*Position.TDs*/,    new ApplicationChannelObserver() );
        // Sat will send an array of the following: Status, Sat Number, Signal, Azimuth and Elevation.
        _observers.Add( Sat,          new ApplicationChannelObserver() );

        // HDOP and Sat changes redraw the satellite page; the other channels redraw the position
        // page.
        _observers[ COG ].ChannelChanged += new EventHandler( GPSChanged );
        _observers[ SOG ].ChannelChanged += new EventHandler( GPSChanged );
        _observers[ POSITION ].ChannelChanged += new EventHandler( GPSChanged );
        _observers[ GPS_QUALITY ].ChannelChanged += new EventHandler( GPSChanged );
        _observers[ HDOP ].ChannelChanged += new EventHandler( OnSatStatusChanged );
        _observers[ LocalTime ].ChannelChanged += new EventHandler( GPSChanged );
        _observers[ TDs ].ChannelChanged += new EventHandler( GPSChanged );
        _observers[ Sat ].ChannelChanged += new EventHandler( OnSatStatusChanged );
      }

      /// <summary>
      /// If the channel collection is null or has no channel with this name, nothing is attached
      /// and the observer's Channel stays unused; the update methods check Channel for null.
      /// </summary>
      private void SubscribeToChannel( string channelName, IClientChannelObserver observer )
      {
        ClientChannelHandler clientChannelHandler = ClientChannelHandler.Instance;
        if( clientChannelHandler.ClientChannels != null )
        {
          IClientChannel channel = clientChannelHandler.ClientChannels[channelName];
          if ( channel != null )	
            channel.Attach(observer);
        }
      }

	    private void UnSubscribeToChannel( string channelName, IClientChannelObserver observer )
	    {
		  	ClientChannelHandler clientChannelHandler = ClientChannelHandler.Instance;
	    	if( clientChannelHandler.ClientChannels != null )
		    {
				  IClientChannel channel = clientChannelHandler.ClientChannels[channelName];
				  if ( channel != null )	
					  channel.Detach(observer);
		    }
	    }


      /// <summary>
      /// Redraws only while the position view is shown, so changes arriving after a switch to the
      /// satellite page are ignored.
      /// </summary>
      private void GPSChanged(object sender, EventArgs e)
      { 
        // just in case when we get a late signal were not visible
        if( _pane.GPSVisible )
          DoGPSUpdate(false);
      }

      /// <summary>
      /// Mirrors GPSChanged: redraws only while the satellite page is shown.
      /// </summary>
      private void OnSatStatusChanged(object sender, System.EventArgs e)
      { 
        // just in case when we get a late signal were not visible
        if( !_pane.GPSVisible )
          DoSatStatusUpdate();
      }

      void _refreshTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
      {
        if( _pane.GPSVisible )
          DoGPSUpdate(false);
        else
          DoSatStatusUpdate();
      }

      /// <summary>
      /// Each field starts as translated default text and is replaced only when its channel has a
      /// usable value, so missing channels leave defaults on screen.
      /// </summary>
      private void DoGPSUpdate(bool useDefaults)
      {
        String monthDayYear = LT.Get("_defaultDayString");
        String latTXT = LT.Get("_defaultLatText");
        String lonTXT = LT.Get("_defaultLonText");
        String sogTXT = LT.Get("_defaultSOGText");
        String cogTXT = LT.Get("_defaultCOGText");
        String GSA = LT.Get("GPS Fix Mode");
        String datum = LT.Get("Datum: WGS84");
        String timeOfDay = LT.Get("_defaultTimeString");

        IClientChannel timeChannel = _observers[LocalTime].Channel;

        // A current value whose text is "(null)" is treated as no value, keeping the default time
        // and date.
        if ( timeChannel != null && timeChannel.CurrentValue != null && 
          timeChannel.CurrentValue.ToString() != "(null)")
        {
          timeOfDay = timeChannel.TextValue;

          // Text such as "A\nB" splits into time "A" and date "B"; with no newline the whole text
          // is the time and the date keeps its default.
          int firstNewLine = timeOfDay.IndexOf('\n');
          if( firstNewLine != -1)
          {
            monthDayYear = timeOfDay.Substring(firstNewLine + 1);			  
            timeOfDay = timeOfDay.Substring(0, firstNewLine);
          }
        }

        if(!useDefaults)
        {

          // In GPS mode the latitude and longitude fields show the position; in TDs mode the same
          // two fields show the TD pair.
          if( GPS )
          {
            Torrimex.Navsuite.Geo.Position? pos = null;
            if( _observers[POSITION].Channel != null )
              pos = _observers[POSITION].Channel.CurrentValue as Torrimex.Navsuite.Geo.Position?;

            if( pos.HasValue)
            {
              // The nautical format provider renders the position in its latitude and longitude
              // formats; without a position value the default text remains.
              latTXT = string.Format(UnitConversion.NauticalFormatProvider.Instance, "{0:ns.Latitude}", pos.Value.Lat);
              lonTXT = string.Format(UnitConversion.NauticalFormatProvider.Instance, "{0:ns.Longitude}", pos.Value.Lon);
            }
          }
          else
          {
            TDPair? td = null;
            // The TD pair is read only when the channel reports itself available.
            if( _observers[TDs].Channel != null && _observers[TDs].Channel.IsAvailable )
              td = (TDPair)_observers[TDs].Channel.CurrentValue;

            if( td.HasValue )
            {
              // A TD of 1234.56 formats as 01234.6: five integer digits, zero padded, and one
              // decimal.
              latTXT = td.Value.TDa.ToString("00000.0");
              lonTXT = td.Value.TDb.ToString("00000.0");
              // In TDs mode the datum line shows the GRI instead of the datum text, or dashes
              // until a TD pair arrives.
              datum = string.Format("{0}: {1}", LT.Get("_gri"), td.Value.GRI);
            }
              // didn't get td info yet
            else
              datum = string.Format("{0}: ----", LT.Get("_gri"));
          }

          // The quality text is appended directly to the translated fix-mode label.
          if( _observers[GPS_QUALITY].Channel != null && _observers[GPS_QUALITY].Channel.IsAvailable )
            GSA += _observers[GPS_QUALITY].Channel.TextValue ;

          if(_observers[SOG].Channel != null && _observers[SOG].Channel.IsAvailable)
            sogTXT = string.Format(UnitConversion.NauticalFormatProvider.Instance,
              "{0:ns.Speed.+u[0.0]}", _observers[SOG].Channel.CurrentValue);

          if(_observers[COG].Channel != null && _observers[COG].Channel.IsAvailable)
            cogTXT = _observers[COG].Channel.TextValue;

        }

        // Called from the constructor, channel handlers and the timer thread; UpdateGPS moves the
        // work to the UI thread when needed.
        _pane.UpdateGPS(latTXT, lonTXT, sogTXT, timeOfDay, cogTXT, monthDayYear, GSA, datum);
      }

      /// <summary>
      /// get the data from the channel and call info to update the GPS in the PositionApplicationPane
      /// </summary>
      private void DoSatStatusUpdate()
      {
        // Without an HDOP channel the translated no-value text is shown.
        string prHDOP;
        if( _observers[HDOP].Channel != null )
          prHDOP = _observers[HDOP].Channel.TextValue ;
        else
          prHDOP = LT.NoValue;

        // have to copy the channel value to not access the channel memory after the update; a new
        // list each time, as the pane may still be reading the one handed on before
        List<SatelliteInfo> satInfoList = new List<SatelliteInfo>();

        // The value is cast only after checking it is an array, so a missing or non-array value
        // yields an empty table.
        if( _observers[Sat].Channel != null &&
            typeof(System.Array).IsInstanceOfType(_observers[Sat].Channel.CurrentValue))
        {
          lock(satInfoList)
          {
            // Only entries marked Valid are copied, so the table never shows invalid slots.
            foreach( SatelliteInfo mySatInfo in (SatelliteInfo[])_observers[Sat].Channel.CurrentValue)
            {
              if (mySatInfo.Valid)
                satInfoList.Add(mySatInfo);
            }
          }
        }

        // The pane sorts this list in place, which is one more reason it receives a fresh list
        // each call.
        _pane.UpdateSatInfo(satInfoList, prHDOP );
      }

      /// <summary>
      /// Set only by SubscribeToTheChannels and cleared only by UnsubscribeToTheChannels.
      /// </summary>
      private bool _Subscribed = false;

      private Dictionary<String, ApplicationChannelObserver> _observers;
    }
}
