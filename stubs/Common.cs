// Stand-in for the host's shared types: positions, TDs, satellites, the time format, the nautical
// number formats and the host's settings. Only what the Position application calls is here.
using System;
using System.Globalization;
using Torrimex.Navsuite.Common;

namespace Torrimex.Navsuite.Geo
{
  public struct Position
  {
    public double Lat;
    public double Lon;

    public Position(double lat, double lon)
    {
      Lat = lat;
      Lon = lon;
    }
  }

  /// <summary>
  /// A Loran time-difference pair and the GRI of its chain.
  /// </summary>
  public struct TDPair
  {
    public double TDa;
    public double TDb;
    public int GRI;

    public TDPair(double tda, double tdb, int gri)
    {
      TDa = tda;
      TDb = tdb;
      GRI = gri;
    }
  }
}

namespace Torrimex.Navsuite.Common
{
  public struct SatelliteInfo
  {
    public bool Valid;
    public int SatNumber;
    public int Signal;
    public string Status;
    public int Azimuth;
    public int Elevation;
  }

  public enum TimeFormat { TwelveHour, TwentyFourHour }
}

namespace Torrimex.Navsuite.Common.UnitConversion
{
  /// <summary>
  /// Formats "ns.Latitude" and "ns.Longitude" as degrees and minutes with the hemisphere, and
  /// "ns.Speed" in knots: a number format in brackets, "+u" adds the unit. Any other format is
  /// the value's own.
  /// </summary>
  public sealed class NauticalFormatProvider : IFormatProvider, ICustomFormatter
  {
    public static readonly NauticalFormatProvider Instance = new NauticalFormatProvider();

    public object GetFormat(Type formatType)
    {
      return formatType == typeof(ICustomFormatter) ? this : null;
    }

    public string Format(string format, object arg, IFormatProvider formatProvider)
    {
      if(format == "ns.Latitude")
        return DegreesMinutes(Convert.ToDouble(arg), "N", "S");
      if(format == "ns.Longitude")
        return DegreesMinutes(Convert.ToDouble(arg), "E", "W");
      if(format != null && format.StartsWith("ns.Speed"))
      {
        int open = format.IndexOf('[');
        string number = open < 0 ? "" : format.Substring(open + 1, format.IndexOf(']') - open - 1);
        string text = Convert.ToDouble(arg).ToString(number, CultureInfo.InvariantCulture);
        return format.Contains("+u") ? text + " kn" : text;
      }
      IFormattable formattable = arg as IFormattable;
      return formattable != null ? formattable.ToString(format, CultureInfo.CurrentCulture) : Convert.ToString(arg);
    }

    private static string DegreesMinutes(double degrees, string positive, string negative)
    {
      // Rounded in minutes first, so 59.9999' carries into the degrees.
      double minutes = Math.Round(Math.Abs(degrees) * 60, 3);
      double whole = Math.Floor(minutes / 60);
      return string.Format(CultureInfo.InvariantCulture, "{0}°{1:00.000}'{2}",
        whole, minutes - whole * 60, degrees < 0 ? negative : positive);
    }
  }
}

namespace Torrimex.Navsuite.SetupProperties
{
  /// <summary>
  /// The host's settings.
  /// </summary>
  public sealed class GlobalProperties
  {
    public static readonly GlobalProperties Instance = new GlobalProperties();

    /// <summary>
    /// True where the suite navigates by Loran TDs.
    /// </summary>
    public bool NavigationPhantomLoran { get; set; }

    public TimeFormat TimeFormat { get; set; } = TimeFormat.TwentyFourHour;
  }
}
