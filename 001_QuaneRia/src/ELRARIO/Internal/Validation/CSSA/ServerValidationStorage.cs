/*
 * Connects the network side of a server to a server object's events, in both directions. Incoming
 * traffic enters through the Send methods. Each finds the matching event's backing field by name,
 * converts raw property and value arrays into an object where needed, and calls every handler.
 * Outgoing traffic starts when server code raises its SendMessage or SendRequest events. The two
 * EventHandler methods turn the object into arrays and pass them to the delegates supplied by
 * SetDelegates. Data and SetDelegates must be set before use, and every conversion reuses this
 * instance's memory stream or byte buffer.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using ELRARIO.Attributes.Common;
using ELRARIO.Internal.Validation.CSSA;
using ELRARIO.Internal.Validation.Common;
using ELRARIO.Internal.Convertion;
using QuaneRia.OTS;

namespace ELRARIO.Internal.Validation.CSSA
{
  internal class ServerValidationStorage : IDisposable
  {
    internal delegate void SendMessageDelegate(string clientID, byte[] properties, byte[] values);
    internal delegate void SendRequestDelegate(string clientID, byte[] properties, byte[] values, out byte[] propertiesResponse, out byte[] valuesResponse);
    internal ServerValidationStorage(bool invoke, bool compression, ELRARIODataConversionType conversionType
      , string name, string url, string decryptKey, DataConvertionManager manager)
    {
      this.useInvoke = invoke;
      this.useCompression = compression;
      this.dataConversionType = conversionType; 
      this.serviceName = name;
      this.serviceURL = url;
      this.dataManager = manager;
      // The key text is split on '-': the first part becomes the server private key and the second
      // the client public key. Any further parts are ignored, so "a-b-c" gives "a" and "b". Split
      // always returns at least one part, so text without '-' fills only the server key and leaves
      // the client key empty.
      string[] keys = decryptKey.Split('-');
      if (keys.Length > 0)
      {
        this.serverPrivateKey = keys[0];
      }
      if (keys.Length > 1)
      {
        this.clientPublicKey = keys[1];
      }
    }

    internal string ServiceName { get { return this.serviceName; } }
    internal string ServiceURL { get { return this.serviceURL; } }
    internal string ClientPublicKey { get { return this.clientPublicKey; } }
    internal string ServerPrivateKey { get { return this.serverPrivateKey; } }
    internal ServerDelegatesInfo Data { get; set; }
    /// <summary>
    /// Supplies the outgoing path. Until this is called, SendMessageEventHandler drops messages and
    /// SendRequestEventHandler returns null.
    /// </summary>
    internal void SetDelegates(SendMessageDelegate msg, SendRequestDelegate request)
    {
      this.messageDelegate = msg;
      this.requestDelegate = request;
    }
    internal void SendConnected(object server, string clientID)
    {
      // Looks up the private backing field of the event named in Data.Connected. Only clientID is
      // passed, and handlers have no return value.
      FieldInfo providerDelegateField = server.GetType().GetField(this.Data.Connected.EventName, BindingFlags.NonPublic | BindingFlags.Instance);
      MulticastDelegate providerDelegate = (MulticastDelegate)providerDelegateField.GetValue(server);
      if (providerDelegate != null)
      {
        Delegate[] invocations = providerDelegate.GetInvocationList();
        object[] dataObject = new object[] { clientID };
        foreach (Delegate invocation in invocations)
        {
          // On a Control with useInvoke set, the handler runs on the control's UI thread and this
          // call waits for it.
          if ((server is Control) && this.useInvoke)
          {
            ((Control)server).Invoke(invocation, dataObject);
          }
          else
          {
            invocation.Method.Invoke(invocation.Target, dataObject);
          }
        }
      }
    }

    internal void SendDisconnected(object server, string clientID)
    {
      FieldInfo providerDelegateField = server.GetType().GetField(this.Data.Disconnected.EventName, BindingFlags.NonPublic | BindingFlags.Instance);
      MulticastDelegate providerDelegate = (MulticastDelegate)providerDelegateField.GetValue(server);
      if (providerDelegate != null)
      {
        Delegate[] invocations = providerDelegate.GetInvocationList();
        object[] dataObject = new object[] { clientID };
        foreach (Delegate invocation in invocations)
        {
          if ((server is Control) && this.useInvoke)
          {
            ((Control)server).Invoke(invocation, dataObject);
          }
          else
          {
            invocation.Method.Invoke(invocation.Target, dataObject);
          }
        }
      }
    }

    /// <summary>
    /// Returns false when no handler is subscribed. With several handlers, every one runs and the
    /// last one's answer is returned, so handlers returning true and then false give false.
    /// </summary>
    internal bool SendAuthentication(object server, string clientID, string username, string password)
    {
      FieldInfo providerDelegateField = server.GetType().GetField(this.Data.Authenticated.EventName, BindingFlags.NonPublic | BindingFlags.Instance);
      MulticastDelegate providerDelegate = (MulticastDelegate)providerDelegateField.GetValue(server);
      if (providerDelegate != null)
      {
        bool value = false;
        Delegate[] invocations = providerDelegate.GetInvocationList();
        object[] dataObject = new object[] { clientID, username, password };
        foreach (Delegate invocation in invocations)
        {
          if ((server is Control) && this.useInvoke)
          {
            value = (bool)((Control)server).Invoke(invocation, dataObject);
          }
          else
          {
            value = (bool)invocation.Method.Invoke(invocation.Target, dataObject);
          }
        }
        return value;
      }
      return false;
    }

    internal string SendMetaData(object server, string username)
    {
      // The meta-data event is optional.
      if (this.Data.MetaData == null)
        return string.Empty;
      FieldInfo providerDelegateField = server.GetType().GetField(this.Data.MetaData.EventName, BindingFlags.NonPublic | BindingFlags.Instance);
      MulticastDelegate providerDelegate = (MulticastDelegate)providerDelegateField.GetValue(server);
      if (providerDelegate != null)
      {
        // As with authentication, the last handler's string is returned, and the result is empty
        // when nobody is subscribed.
        string value = string.Empty;
        Delegate[] invocations = providerDelegate.GetInvocationList();
        object[] dataObject = new object[] { username };
        foreach (Delegate invocation in invocations)
        {
          if ((server is Control) && this.useInvoke)
          {
            value = (string)((Control)server).Invoke(invocation, dataObject);
          }
          else
          {
            value = (string)invocation.Method.Invoke(invocation.Target, dataObject);
          }
        }
        return value;
      }
      return string.Empty;
    }

    internal void SendMessage(object server, string clientID, byte[] properties, byte[] values)
    {
      FieldInfo providerDelegateField = server.GetType().GetField(this.Data.Message.EventName, BindingFlags.NonPublic | BindingFlags.Instance);
      MulticastDelegate providerDelegate = (MulticastDelegate)providerDelegateField.GetValue(server);
      if (providerDelegate != null)
      {
        Delegate[] invocations = providerDelegate.GetInvocationList();
        object[] dataObject = null;
        // The payload is converted once, using the type described by Data.Message.Parameter, and
        // shared by all handlers; clientID is the first argument.
        if (this.dataConversionType == ELRARIODataConversionType.Managed)
        {
          dataObject = new object[] { clientID, this.dataManager.GetObject(properties, values, this.Data.Message.Parameter, this.memStream, this.useCompression) };
        }
        else
        {
          dataObject = new object[] { clientID, this.dataManager.GetObject(properties, values, this.Data.Message.Parameter, this.byteBuffer, this.useCompression) };
        }
        foreach (Delegate invocation in invocations)
        {
          if ((server is Control) && this.useInvoke)
          {
            ((Control)server).Invoke(invocation, dataObject);
          }
          else
          {
            invocation.Method.Invoke(invocation.Target, dataObject);
          }
        }
      }
    }

    internal void SendSyncRequest(object server, string clientID, byte[] properties, byte[] values, out byte[] propertiesResponse, out byte[] valuesResponse)
    {
      FieldInfo providerDelegateField = server.GetType().GetField(this.Data.Request.EventName, BindingFlags.NonPublic | BindingFlags.Instance);
      MulticastDelegate providerDelegate = (MulticastDelegate)providerDelegateField.GetValue(server);
      if (providerDelegate != null)
      {
        // returnValue keeps the last non-null result. Handlers returning A, null, B give B, while
        // A followed by null still gives A.
        object returnValue = null;
        Delegate[] invocations = providerDelegate.GetInvocationList();
        object[] dataObject = null;
        if (this.dataConversionType == ELRARIODataConversionType.Managed)
        {
          dataObject = new object[] { clientID, this.dataManager.GetObject(properties, values, this.Data.Request.Parameter, this.memStream, this.useCompression) };
        }
        else
        {
          dataObject = new object[] { clientID, this.dataManager.GetObject(properties, values, this.Data.Request.Parameter, this.byteBuffer, this.useCompression) };
        }
        foreach (Delegate invocation in invocations)
        {
          object value = null;
          if ((server is Control) && this.useInvoke)
          {
            value = ((Control)server).Invoke(invocation, dataObject);
          }
          else
          {
            value = invocation.Method.Invoke(invocation.Target, dataObject);
          }
          if (value != null)
          {
            returnValue = value;
          }
        }
        // The kept result is turned back into arrays using the Data.Request.ReturnValue
        // description. The early return keeps the out values from being reset to null below.
        if (returnValue != null)
        {
          if (this.dataConversionType == ELRARIODataConversionType.Managed)
          {
            this.dataManager.GetArrays(returnValue, out propertiesResponse, out valuesResponse, this.Data.Request.ReturnValue, this.memStream, this.useCompression);
          }
          else
          {
            this.dataManager.GetArrays(returnValue, out propertiesResponse, out valuesResponse, this.Data.Request.ReturnValue, this.byteBuffer, this.useCompression);
          }
          return;
        }
      }

      // No subscribers, or only null results, leave both response arrays null.
      propertiesResponse = null;
      valuesResponse = null;
    }

    /// <summary>
    /// Outgoing path for one-way messages: the object is turned into arrays using the
    /// Data.SendMessage.Parameter description and handed to the delegate from SetDelegates. Without
    /// that delegate, the message is dropped silently.
    /// </summary>
    public void SendMessageEventHandler(string clientID, object data)
    {
      // Copying the field to a local means a concurrent SetDelegates between the null check and
      // the call cannot change which delegate runs.
      SendMessageDelegate msgDelegate = this.messageDelegate;
      if (msgDelegate != null)
      {
        byte[] properties = null;
        byte[] values = null;

        if (this.dataConversionType == ELRARIODataConversionType.Managed)
        {
          this.dataManager.GetArrays(data, out properties, out values, this.Data.SendMessage.Parameter, this.memStream, this.useCompression);
        }
        else
        {
          this.dataManager.GetArrays(data, out properties, out values, this.Data.SendMessage.Parameter, this.byteBuffer, this.useCompression);
        }
        msgDelegate(clientID, properties, values);
      }
    }

    /// <summary>
    /// Outgoing round trip. The object becomes arrays, requestDel fills the response arrays, and
    /// those are converted back using the Data.SendRequest.ReturnValue description. Returns null
    /// when no request delegate has been set.
    /// </summary>
    public object SendRequestEventHandler(string clientID, object data)
    {
      SendRequestDelegate requestDel = this.requestDelegate;
      if (requestDel != null)
      {
        byte[] properties = null;
        byte[] values = null;
        byte[] outProperties = null;
        byte[] outValues = null;

        if (this.dataConversionType == ELRARIODataConversionType.Managed)
        {
          this.dataManager.GetArrays(data, out properties, out values, this.Data.SendRequest.Parameter, this.memStream, this.useCompression);
        }
        else
        {
          this.dataManager.GetArrays(data, out properties, out values, this.Data.SendRequest.Parameter, this.byteBuffer, this.useCompression);
        }
        requestDel(clientID, properties, values, out outProperties, out outValues);
        if (this.dataConversionType == ELRARIODataConversionType.Managed)
        {
          return this.dataManager.GetObject(outProperties, outValues, this.Data.SendRequest.ReturnValue, this.memStream, this.useCompression);
        }
        else
        {
          return this.dataManager.GetObject(outProperties, outValues, this.Data.SendRequest.ReturnValue, this.byteBuffer, this.useCompression);
        }
      }
      return null;
    }

    /// <summary>
    /// Closes and clears both shared buffers, so no conversion on this instance can run afterwards.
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

    private SendMessageDelegate messageDelegate;
    private SendRequestDelegate requestDelegate;
    private bool useInvoke = DefaultsAndConstants.defaultUseInvoke;
    private bool useCompression = DefaultsAndConstants.defaultUseCompression;
    private ELRARIODataConversionType dataConversionType = DefaultsAndConstants.defaultDataConversionType;
    private string serviceName = string.Empty;
    private string serviceURL = string.Empty;
    /// <summary>
    /// The next two fields stay empty until the constructor parses the key text.
    /// </summary>
    private string clientPublicKey = string.Empty;
    private string serverPrivateKey = string.Empty;
    /// <summary>
    /// Every conversion in every direction on this instance reuses these two buffers;
    /// dataConversionType chooses which one.
    /// </summary>
    private MemoryStream memStream = new MemoryStream();
    private ByteBuffer byteBuffer = ByteBuffer.Create();
    private DataConvertionManager dataManager;
  }
}
