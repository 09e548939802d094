// Stand-in for the host's channels: named values that the host writes and the applications
// observe. Only what the Position application and the receiver's stand-in call is here.
using System;
using System.Collections.Generic;
using System.Globalization;
using Torrimex.Navsuite.ClientChannels;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.SetupProperties;
using Torrimex.Toolkit.LanguageTranslation;

namespace Torrimex.Navsuite.ClientChannels
{
  public interface IClientChannel
  {
    void Attach(IClientChannelObserver observer);
    void Detach(IClientChannelObserver observer);
    object CurrentValue { get; }
    string TextValue { get; }
    bool IsAvailable { get; }
  }

  /// <summary>
  /// What a channel calls on the observers attached to it.
  /// </summary>
  public interface IClientChannelObserver
  {
    void Attached(IClientChannel channel);
    void Detached(IClientChannel channel);
    void ValueChanged(IClientChannel channel);
  }
}

namespace Torrimex.Navsuite.ClientChannelHandling
{
  /// <summary>
  /// The host's channels by name.
  /// </summary>
  public sealed class ClientChannelHandler
  {
    public static readonly ClientChannelHandler Instance = new ClientChannelHandler();

    public readonly ClientChannelCollection ClientChannels = new ClientChannelCollection();
  }

  public sealed class ClientChannelCollection
  {
    private readonly Dictionary<string, IClientChannel> _channels = new Dictionary<string, IClientChannel>();

    /// <summary>
    /// The channel of that name, null where the host has none.
    /// </summary>
    public IClientChannel this[string name]
    {
      get
      {
        IClientChannel channel;
        lock(_channels)
          _channels.TryGetValue(name, out channel);
        return channel;
      }
      set
      {
        lock(_channels)
          _channels[name] = value;
      }
    }
  }

  /// <summary>
  /// An observer that keeps the channel it is attached to and raises ChannelChanged on each new
  /// value of it.
  /// </summary>
  public class ApplicationChannelObserver : IClientChannelObserver
  {
    public IClientChannel Channel { get; private set; }

    public event EventHandler ChannelChanged;

    public void Attached(IClientChannel channel)
    {
      Channel = channel;
    }

    public void Detached(IClientChannel channel)
    {
      Channel = null;
    }

    public void ValueChanged(IClientChannel channel)
    {
      EventHandler handler = ChannelChanged;
      if(handler != null)
        handler(this, EventArgs.Empty);
    }
  }
}

namespace Torrimex.Navsuite.ChannelManager.Channel
{
  /// <summary>
  /// A channel that the host creates and writes: each write notifies the attached observers, and a
  /// null value clears it.
  /// </summary>
  public class Channel : IClientChannel
  {
    private readonly List<IClientChannelObserver> _observers = new List<IClientChannelObserver>();
    private object _value;

    public void Attach(IClientChannelObserver observer)
    {
      lock(_observers)
        _observers.Add(observer);
      observer.Attached(this);
    }

    public void Detach(IClientChannelObserver observer)
    {
      lock(_observers)
        _observers.Remove(observer);
      observer.Detached(this);
    }

    public object CurrentValue
    {
      get { return _value; }
      set
      {
        _value = value;
        IClientChannelObserver[] observers;
        lock(_observers)
          observers = _observers.ToArray();
        foreach(IClientChannelObserver observer in observers)
          observer.ValueChanged(this);
      }
    }

    public bool IsAvailable
    {
      get { return _value != null; }
    }

    /// <summary>
    /// A time as time, newline, date in the current time format; anything else as its invariant
    /// text.
    /// </summary>
    public string TextValue
    {
      get
      {
        object value = _value;
        if(value == null)
          return LT.NoValue;
        if(value is DateTime)
        {
          string time = GlobalProperties.Instance.TimeFormat == TimeFormat.TwelveHour ? "h:mm tt" : "HH:mm";
          return ((DateTime)value).ToString(time + "\nMM/dd/yyyy", CultureInfo.InvariantCulture);
        }
        return Convert.ToString(value, CultureInfo.InvariantCulture);
      }
    }
  }
}
