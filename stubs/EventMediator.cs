// Stand-in for the host's event mediator: subscribers' methods marked [EventHandler(typeof(args))]
// are called with the args' values on each Publish of those args.
using System;
using System.Collections.Generic;
using System.Reflection;
using Torrimex.Navsuite.Applications.Common;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.EventMediatorInterface
{
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class EventHandlerAttribute : Attribute
  {
    public EventHandlerAttribute(Type eventArgsType)
    {
      EventArgsType = eventArgsType;
    }

    public Type EventArgsType { get; private set; }
  }
}

namespace Torrimex.Navsuite.EventMediatorPublishableEvents
{
  public class SystemTimeFormatChangedEventArgs : EventArgs
  {
    public SystemTimeFormatChangedEventArgs(TimeFormat newFormat)
    {
      NewFormat = newFormat;
    }

    public TimeFormat NewFormat { get; private set; }
  }
}

namespace Torrimex.Navsuite.EventMediator
{
  public static class EventMediatorFacade
  {
    private static readonly List<KeyValuePair<object, bool>> _subscribers = new List<KeyValuePair<object, bool>>();

    public static void Subscribe(object subscriber, bool onUiThread)
    {
      lock(_subscribers)
        _subscribers.Add(new KeyValuePair<object, bool>(subscriber, onUiThread));
    }

    /// <summary>
    /// Calls each subscriber's handlers of these args, each parameter taking the args' value of
    /// its type; subscribed on the UI thread, through SingletonApplicationContext.
    /// </summary>
    public static void Publish(EventArgs args)
    {
      KeyValuePair<object, bool>[] subscribers;
      lock(_subscribers)
        subscribers = _subscribers.ToArray();
      PropertyInfo[] values = args.GetType().GetProperties();
      foreach(KeyValuePair<object, bool> subscriber in subscribers)
      {
        foreach(MethodInfo method in subscriber.Key.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
          EventHandlerAttribute handler = (EventHandlerAttribute)Attribute.GetCustomAttribute(method, typeof(EventHandlerAttribute));
          if(handler == null || handler.EventArgsType != args.GetType())
            continue;
          object[] parameters = Array.ConvertAll(method.GetParameters(),
            p => Array.Find(values, v => v.PropertyType == p.ParameterType).GetValue(args, null));
          if(subscriber.Value)
            SingletonApplicationContext.Invoke(new Func<object, object[], object>(method.Invoke), true, new object[] { subscriber.Key, parameters });
          else
            method.Invoke(subscriber.Key, parameters);
        }
      }
    }
  }
}
