/*
 * Attribute that carries the reconnection interval, the resubscription interval and the feed
 * adapter path, each starting from DefaultsAndConstants. Internal code can read feedAdapterPath
 * directly, while the public property can report a display text in its place.
 */
using System;
using ELRARIO.Internal;

namespace ELRARIO.Attributes.SOA
{
  /// <summary>
  /// SOA attribute that defines connection parameters.
  /// </summary>
  [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public class ELRARIOConnection : Attribute
  {
    private long reconnectionInterval = DefaultsAndConstants.defaultReconnectionInterval;
    private long resubscriptionInterval = DefaultsAndConstants.defaultResubscriptionInterval;
    internal string feedAdapterPath = DefaultsAndConstants.DefaultFeedAdapterPath;

    public long ELRARIOReconnectInterval
    {
      set { this.reconnectionInterval = value; }
      get { return this.reconnectionInterval; }
    }

    public long ELRARIOResubscriptionInterval
    {
      set { this.resubscriptionInterval = value; }
      get { return this.resubscriptionInterval; }
    }

    public string ELRARIOFeedAdapterPath
    {
      get 
      { 
        // While the field still holds the default path, readers of the property get the display
        // path instead. Once a different path is set, they get the stored value as it is.
        if (this.feedAdapterPath == DefaultsAndConstants.DefaultFeedAdapterPath)
        {
          return DefaultsAndConstants.defaultFeedAdapterDisplayPath;
        }
        return this.feedAdapterPath; 
      }
      set { this.feedAdapterPath = value; }
    }
  }
}
