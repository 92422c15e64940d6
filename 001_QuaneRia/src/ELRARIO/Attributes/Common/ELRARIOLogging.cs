using System;
using ELRARIO.Internal;

namespace ELRARIO.Attributes.Common
{
  /// <summary>
  /// Configures log levels and the log file. Defaults: debug output covers Info to Fatal, the
  /// roller covers Warn to Fatal, and the file is ELRARIO.log.
  /// </summary>
  [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
  public class ELRARIOLogging : Attribute
  {
    /// <summary>
    /// Logging level is what message have to be logger to *.log file
    /// </summary>
    public ELRARIOLoggingLevel ELRARIODebugLevelMin
    {
      set
      {
        this.debugLevelMin = value;
      }
      get
      {
        return this.debugLevelMin;
      }
    }

    /// <summary>
    /// This is the upper bound of the debug range that starts at ELRARIODebugLevelMin.
    /// </summary>
    public ELRARIOLoggingLevel ELRARIODebugLevelMax
    {
      set
      {
        this.debugLevelMax = value;
      }
      get
      {
        return this.debugLevelMax;
      }
    }

    /// <summary>
    /// This is a separate level range for the rolling log, independent of the debug range.
    /// </summary>
    public ELRARIOLoggingLevel ELRARIORollerLevelMin
    {
      set
      {
        this.rollerLevelMin = value;
      }
      get
      {
        return this.rollerLevelMin;
      }
    }

    public ELRARIOLoggingLevel ELRARIORollerLevelMax
    {
      set
      {
        this.rollerLevelMax = value;
      }
      get
      {
        return this.rollerLevelMax;
      }
    }

    public string ELRARIOLogFileName
    {
      set
      {
        this.logFileName = value;
      }
      get
      {
        return this.logFileName;
      }
    }
    private ELRARIOLoggingLevel debugLevelMin = ELRARIOLoggingLevel.Info;
    private ELRARIOLoggingLevel debugLevelMax = ELRARIOLoggingLevel.Fatal;
    private ELRARIOLoggingLevel rollerLevelMin = ELRARIOLoggingLevel.Warn;
    private ELRARIOLoggingLevel rollerLevelMax = ELRARIOLoggingLevel.Fatal;
    private string logFileName = "ELRARIO.log";
  }
}
