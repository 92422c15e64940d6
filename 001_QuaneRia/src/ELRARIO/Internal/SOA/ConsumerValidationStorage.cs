/*
 * Delivers one incoming topic update to a consumer object's event. It holds the consumer's
 * settings for one topic. SendEvent turns the raw property and value arrays into a single object
 * through the DataConvertionManager, then calls each handler of the consumer's event with that
 * object. Data has to be set before SendEvent is called.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using ELRARIO.Attributes.Common;
using ELRARIO.Internal.Validation.Common;
using ELRARIO.Internal.Convertion;
using QuaneRia.OTS;

namespace ELRARIO.Internal.SOA
{
  internal class ConsumerValidationStorage : IDisposable
  {
    internal ConsumerValidationStorage(bool invoke, bool compression, ELRARIODataConversionType conversionType
      , string name, string url, string topic, DataConvertionManager manager)
    {
      this.useInvoke = invoke;
      this.useCompression = compression;
      this.dataConversionType = conversionType; 
      this.serviceName = name;
      this.serviceURL = url;
      this.eventTopic = topic;
      this.dataManager = manager;
    }

    internal string ServiceName { get { return this.serviceName; } }
    internal string ServiceURL { get { return this.serviceURL; } }
    internal string EventTopic { get { return this.eventTopic; } }
    internal DelegateStorage Data { get; set; }
    internal void SendEvent(object consumer, byte[] properties, byte[] values)
    {
      // A field-like event keeps its handlers in a private instance field with the event's name,
      // so this reads the current delegate. A null delegate means nobody is subscribed.
      FieldInfo consumerDelegateField = consumer.GetType().GetField(this.Data.EventName, BindingFlags.NonPublic | BindingFlags.Instance);
      MulticastDelegate consumerDelegate = (MulticastDelegate)consumerDelegateField.GetValue(consumer);
      if (consumerDelegate != null)
      {
        Delegate[] invocations = consumerDelegate.GetInvocationList();
        object[] dataObjects = null;
        // The payload is converted once, and every handler receives the same object. Managed
        // conversion uses the memory stream, and any other type uses the ByteBuffer.
        if (this.dataConversionType == ELRARIODataConversionType.Managed)
        {
          dataObjects = new object[] { this.dataManager.GetObject(properties, values, this.Data.Parameter, this.memStream, this.useCompression) };
        }
        else
        {
          dataObjects = new object[] { this.dataManager.GetObject(properties, values, this.Data.Parameter, this.byteBuffer, this.useCompression) };
        }
        foreach (Delegate invocation in invocations)
        {
          // With useInvoke set on a WinForms Control, Control.Invoke runs the handler on the
          // thread that owns the control and blocks until it returns. Otherwise the handler runs
          // on the calling thread through reflection.
          if ((consumer is Control) && this.useInvoke)
          {
            ((Control)consumer).Invoke(invocation, dataObjects);
          }
          else
          {
            invocation.Method.Invoke(invocation.Target, dataObjects);
          }
        }
      }
    }

    /// <summary>
    /// Both buffers are closed and set to null, so SendEvent cannot convert data after Dispose.
    /// </summary>
    public void Dispose()
    {
      this.byteBuffer.Close();
      this.byteBuffer.Dispose();
      this.byteBuffer = null;
      this.memStream.Close();
      this.memStream.Dispose();
      this.memStream = null;
    }

    private bool useInvoke = DefaultsAndConstants.defaultUseInvoke;
    private bool useCompression = DefaultsAndConstants.defaultUseCompression;
    private ELRARIODataConversionType dataConversionType = DefaultsAndConstants.defaultDataConversionType;
    private string serviceName = string.Empty;
    private string serviceURL = string.Empty;
    private string eventTopic = string.Empty;
    private MemoryStream memStream = new MemoryStream();
    private ByteBuffer byteBuffer = ByteBuffer.Create();
    private DataConvertionManager dataManager;
  }
}
