// Stand-in for the GPS receiver (a device): replays a feed into the host's channels, one frame a
// second. The feed is one channel value a line as Name=value; a blank line ends a frame, a line
// that starts with # is a comment, an empty value clears the channel; after the last frame the
// values stay.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Torrimex.Navsuite.ChannelManager.Channel;
using Torrimex.Navsuite.ClientChannelHandling;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.Devices
{
  public sealed class GpsReceiver
  {
    // How each channel's value is read from the feed.
    private static readonly Dictionary<string, Func<string, object>> Readers = new Dictionary<string, Func<string, object>>
    {
      { "Vessel.Pos", v => { string[] p = Parts(v, 2); return new Position(Number(p[0]), Number(p[1])); } },
      { "Vessel.Speed.Ground", v => Number(v) },
      { "Vessel.Heading.Ground", v => Number(v) },
      { "Nav.GPS.Quality", v => v },
      { "Nav.GPS.HDOP", v => v },
      { "Nav.LocalTime", Time },
      { "Nav.UTC", Time },
      { "Position.TDs", v => { string[] p = Parts(v, 3); return new TDPair(Number(p[0]), Number(p[1]), Whole(p[2])); } },
      { "GPS.Satellites", v => Array.ConvertAll(v.Split(';'), Satellite) }
    };

    private readonly List<List<KeyValuePair<string, object>>> _frames = new List<List<KeyValuePair<string, object>>>();
    private int _next;
    private Timer _timer;

    /// <summary>
    /// The channels that the receiver writes.
    /// </summary>
    public static IEnumerable<string> ChannelNames
    {
      get { return Readers.Keys; }
    }

    /// <summary>
    /// Reads the feed's frames; a line that names no channel or cannot be read is reported on the
    /// error stream and skipped.
    /// </summary>
    public GpsReceiver(IEnumerable<string> feed)
    {
      List<KeyValuePair<string, object>> frame = new List<KeyValuePair<string, object>>();
      int lineNumber = 0;
      foreach(string line in feed)
      {
        lineNumber++;
        if(line.Trim().Length == 0)
        {
          if(frame.Count > 0)
            _frames.Add(frame);
          frame = new List<KeyValuePair<string, object>>();
          continue;
        }
        if(line.StartsWith("#"))
          continue;
        int equals = line.IndexOf('=');
        string name = line.Substring(0, Math.Max(equals, 0)).Trim();
        Func<string, object> reader;
        if(equals < 0 || !Readers.TryGetValue(name, out reader))
        {
          Console.Error.WriteLine("feed line {0} names no channel: {1}", lineNumber, line);
          continue;
        }
        string value = line.Substring(equals + 1).Trim();
        try
        {
          frame.Add(new KeyValuePair<string, object>(name, value.Length == 0 ? null : reader(value)));
        }
        catch(Exception e) when (e is FormatException || e is OverflowException)
        {
          Console.Error.WriteLine("feed line {0} cannot be read: {1}", lineNumber, line);
        }
      }
      if(frame.Count > 0)
        _frames.Add(frame);
    }

    /// <summary>
    /// Writes the next frame into the host's channels; false once there is none.
    /// </summary>
    public bool WriteNextFrame()
    {
      if(_next >= _frames.Count)
        return false;
      foreach(KeyValuePair<string, object> value in _frames[_next++])
        ((Channel)ClientChannelHandler.Instance.ClientChannels[value.Key]).CurrentValue = value.Value;
      return true;
    }

    /// <summary>
    /// Writes a frame at once and then one a second, until the last.
    /// </summary>
    public void Start()
    {
      _timer = new Timer(state => { if(!WriteNextFrame()) _timer.Dispose(); }, null, 0, 1000);
    }

    private static string[] Parts(string value, int count)
    {
      string[] parts = value.Split(',');
      if(parts.Length != count)
        throw new FormatException();
      return parts;
    }

    private static double Number(string text)
    {
      return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    private static int Whole(string text)
    {
      return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    private static object Time(string text)
    {
      return DateTime.ParseExact(text, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    // valid (1 or 0),status,number,signal,azimuth,elevation
    private static SatelliteInfo Satellite(string text)
    {
      string[] p = Parts(text, 6);
      if(p[0] != "1" && p[0] != "0")
        throw new FormatException();
      return new SatelliteInfo { Valid = p[0] == "1", Status = p[1].Trim(), SatNumber = Whole(p[2]),
        Signal = Whole(p[3]), Azimuth = Whole(p[4]), Elevation = Whole(p[5]) };
    }
  }
}
