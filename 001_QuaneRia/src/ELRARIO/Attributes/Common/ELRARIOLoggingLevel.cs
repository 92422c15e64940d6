using QuaneRia.Utils;

namespace ELRARIO.Attributes.Common
{
    /// <summary>
    /// Logging levels
    /// </summary>
    public enum ELRARIOLoggingLevel
    {
		/// <summary>
		/// ALERT priority message indicates that action must be taken immediately. Corresponds to a Syslog severity level of 1.
		/// </summary>
		Alert,

		/// <summary>
		/// ALL priority message indicates that all messages are to be logged. Corresponds to a Syslog severity level of 1.
		/// </summary>
		All,

		/// <summary>
		/// CRITICAL priority message indicates a serious failure in the system. Corresponds to a Syslog severity level of 2.
		/// </summary>
		Critical,

		/// <summary>
		/// DEBUG priority message indicates a detailed debug trace. Corresponds to a Syslog severity level of 7.
		/// </summary>
		Debug,

		/// <summary>
		/// EMERGENCY priority message indicates a critical condition, e.g. program crash.  Corresponds to a Syslog severity level of 0.
		/// </summary>
		Emergency,

		/// <summary>
		/// ERROR priority message indicates a known application error condition. Corresponds to Syslog severity level of 3.
		/// </summary>
		Error,

		/// <summary>
		/// FATAL priority message indicates an action that will result in a system exit
		/// </summary>
		Fatal,

		/// <summary>
		/// FINE priority message indicates a basic trace message. Generally corresponds to 'Information' message type.  Corresponds to Syslog severity level of 7.
		/// </summary>
		Fine,

		/// <summary>
		/// FINER priority message indicates a moderately detailed trace message. Corresponds to Syslog severity level of 7.
		/// </summary>
		Finer,

		/// <summary>
		/// FINEST priority message indicates a very detailed trace message. Corresponds to a Syslog severity of 7.
		/// </summary>
		Finest,

		/// <summary>
		/// INFO priority message indicates an information message.  Corresponds to Syslog severity level of 6.
		/// </summary>
		Info,

		/// <summary>
		/// NOTICE priority message indicates a normal but significant condition. Corresponds to a Syslog severity level of 5.
		/// </summary>
		Notice,

		/// <summary>
		/// OFF priority message indicates that all messages are to be excluded from the log.  Corresponds to an unknown Syslog severity.
		/// </summary>
		Off,

		/// <summary>
		/// SEVERE priority message indicates a highly critical message. Corresponds to a Syslog severity of 1.
		/// </summary>
		Severe,

		/// <summary>
		/// TRACE priority message indicates an information event.  Corresponds to a Syslog severity level of 6.
		/// </summary>
		Trace,

		/// <summary>
		/// VERBOSE priority message indicates a detailed trace message. Corresponds to a Syslog severity level of 7.
		/// </summary>
		Verbose,

		/// <summary>
		/// WARNING priority message indicates a potentital problem. Corresponds to Syslog severity level of 4.
		/// </summary>
		Warn,

		/// <summary>
		/// NOTCHANGED
		/// </summary>
		NotChanged

    }
}
