/*
 * Bridges one client object and its connection: it stores the client's attribute settings and
 * credentials, raises the client's connected, disconnected, authenticated, message and request
 * events by reflection, and converts outgoing data into byte arrays for the delegates supplied
 * through SetDelegates. Incoming arrays are turned back into objects with the
 * DataConvertionManager before handlers run, and SendSyncRequest converts a handler's returned
 * object into response arrays. Each event is found as a non-public instance field by the name
 * stored in Data, so Data must be set before any Send method is called. Conversion goes through a
 * MemoryStream or a ByteBuffer owned here and released by Dispose.
 */
using ELRARIO.Attributes.Common;
using ELRARIO.Internal.Convertion;
using QuaneRia.OTS;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace ELRARIO.Internal.Validation.CSSA
{
    internal class ClientValidationStorage : IDisposable
    {
        /// <summary>
        /// Signature of the one-way send supplied by the connection; it receives the converted
        /// property and value arrays.
        /// </summary>
        internal delegate void SendMessageDelegate(byte[] properties, byte[] values);
        /// <summary>
        /// Signature of the round-trip send; the out arrays carry the response back to
        /// SendRequestEventHandler for conversion.
        /// </summary>
        internal delegate void SendRequestDelegate(byte[] properties, byte[] values, out byte[] propertiesResponse, out byte[] valuesResponse);

        private SendMessageDelegate messageDelegate;
        private SendRequestDelegate requestDelegate;
        private DataConvertionManager dataManager;

        //Setting from the attributes
        private bool useInvoke = DefaultsAndConstants.defaultUseInvoke;
        private bool useCompression = DefaultsAndConstants.defaultUseCompression;
        private ELRARIODataConversionType dataConversionType = DefaultsAndConstants.defaultDataConversionType;
        private string serviceName = String.Empty;
        private string serviceURL = String.Empty;
        private string username = String.Empty;
        private string password = String.Empty;
        private string serverPublicKey = String.Empty;
        private string clientEncryptedPrivateKey = String.Empty;
        private MemoryStream memStream = new MemoryStream();
        private ByteBuffer byteBuffer = ByteBuffer.Create();

        internal ClientValidationStorage(
            bool invoke, bool compression, ELRARIODataConversionType conversionType,
            string name, string url,
            string user, string pass,
            string encKey, DataConvertionManager manager)
        {
            useInvoke = invoke;
            useCompression = compression;
            dataConversionType = conversionType;
            serviceName = name;
            serviceURL = url;
            username = user;
            password = pass;
            dataManager = manager;

            // The combined key is split on '-', the first part becoming the client encrypted
            // private key and the second the server public key; e.g. "abc-xyz" gives "abc" and
            // "xyz". Parts after the second are ignored, and a key with no dash leaves the server
            // public key empty.
            string[] keys = encKey.Split(new Char[] { '-' });
            if (keys.Length > 0)
            {
                clientEncryptedPrivateKey = keys[0];
            }

            if (keys.Length > 1)
            {
                serverPublicKey = keys[1];
            }
        }

        internal string ServiceName
        {
            get
            {
                return serviceName;
            }
        }

        internal string ServiceURL
        {
            get
            {
                return serviceURL;
            }
        }

        internal string Username
        {
            get
            {
                return username;
            }
        }

        internal string Password
        {
            get
            {
                return password;
            }
        }

        internal string ServerPublicKey
        {
            get
            {
                return serverPublicKey;
            }
        }

        internal string ClientEncryptedPrivateKey
        {
            get
            {
                return clientEncryptedPrivateKey;
            }
        }

        /// <summary>
        /// Holds the event names and data descriptions for each client event; every Send method and
        /// event handler dereferences it, so it must be assigned first.
        /// </summary>
        internal ClientDelegatesInfo Data { get; set; }

        /// <summary>
        /// The connection supplies these; until then SendMessageEventHandler does nothing and
        /// SendRequestEventHandler returns null.
        /// </summary>
        internal void SetDelegates(SendMessageDelegate msg, SendRequestDelegate request)
        {
            messageDelegate = msg;
            requestDelegate = request;
        }

        internal void SendConnected(object client)
        {
            // Look for custom delegate.
            FieldInfo eventInfo = client.GetType().GetField(Data.Connected.EventName, BindingFlags.NonPublic  | BindingFlags.Instance);
            MulticastDelegate eventDelegate = (MulticastDelegate)eventInfo.GetValue(client);

            if (eventDelegate != null)
            {
                Delegate[] arrayDelegate = eventDelegate.GetInvocationList();
                // Connected and disconnected handlers take no arguments, so an empty array is
                // passed.
                object[] parameterData = new object[]
                    {
                    };

                foreach (Delegate myDelegate in arrayDelegate)
                {
                    // Handlers run on the control's UI thread via Control.Invoke only when the
                    // client is a Windows Forms control and invoke is enabled; otherwise they are
                    // called directly on the current thread.
                    if ((client is Control) && (useInvoke))
                    {
                        ((Control)client).Invoke(myDelegate, parameterData);
                    }
                    else
                    {
                        myDelegate.Method.Invoke(myDelegate.Target, parameterData);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the disconnected event the same way SendConnected raises the connected one, with
        /// no arguments.
        /// </summary>
        internal void SendDisconnected(object client)
        {
            // Look for custom delegate.
            FieldInfo eventInfo = client.GetType().GetField(Data.Disconnected.EventName, BindingFlags.NonPublic  | BindingFlags.Instance);
            MulticastDelegate eventDelegate = (MulticastDelegate)eventInfo.GetValue(client);

            if (eventDelegate != null)
            {
                Delegate[] arrayDelegate = eventDelegate.GetInvocationList();
                object[] parameterData = new object[]
                    {
                    };

                foreach (Delegate myDelegate in arrayDelegate)
                {
                    if ((client is Control) && (useInvoke))
                    {
                        ((Control)client).Invoke(myDelegate, parameterData);
                    }
                    else
                    {
                        myDelegate.Method.Invoke(myDelegate.Target, parameterData);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the authenticated event with two arguments in this order: the meta string, then
        /// the success flag.
        /// </summary>
        internal void SendAuthenticated(object client, string meta, bool success)
        {
            // Look for custom delegate.
            FieldInfo eventInfo = client.GetType().GetField(Data.Authenticated.EventName, BindingFlags.NonPublic  | BindingFlags.Instance);
            MulticastDelegate eventDelegate = (MulticastDelegate)eventInfo.GetValue(client);

            if (eventDelegate != null)
            {
                Delegate[] arrayDelegate = eventDelegate.GetInvocationList();
                object[] parameterData = new object[]
                    {
                        meta,
                        success
                    };

                foreach (Delegate myDelegate in arrayDelegate)
                {
                    if ((client is Control) && (useInvoke))
                    {
                        ((Control)client).Invoke(myDelegate, parameterData);
                    }
                    else
                    {
                        myDelegate.Method.Invoke(myDelegate.Target, parameterData);
                    }
                }
            }
        }

        /// <summary>
        /// Converts the received arrays back into one object using Data.Message.Parameter and
        /// passes that same object to every handler.
        /// </summary>
        internal void SendMessage(object client, byte[] properties, byte[] values)
        {
            // Look for custom delegate.
            FieldInfo eventInfo = client.GetType().GetField(Data.Message.EventName, BindingFlags.NonPublic  | BindingFlags.Instance);
            MulticastDelegate eventDelegate = (MulticastDelegate)eventInfo.GetValue(client);

            if (eventDelegate != null)
            {
                Delegate[] arrayDelegate = eventDelegate.GetInvocationList();
                object[] parameterData = null;
                // The conversion type picks the buffer: Managed uses the MemoryStream, any other
                // type the ByteBuffer; every conversion in this class makes the same choice.
                if (dataConversionType == ELRARIODataConversionType.Managed)
                {
                    parameterData = new object[]
                    {
                        dataManager.GetObject(properties, values, Data.Message.Parameter, memStream, useCompression)
                    };
                }
                else
                {
                    parameterData = new object[]
                    {
                        dataManager.GetObject(properties, values, Data.Message.Parameter, byteBuffer, useCompression)
                    };
                }

                foreach (Delegate myDelegate in arrayDelegate)
                {
                    if ((client is Control) && (useInvoke))
                    {
                        ((Control)client).Invoke(myDelegate, parameterData);
                    }
                    else
                    {
                        myDelegate.Method.Invoke(myDelegate.Target, parameterData);
                    }
                }
            }
        }

        /// <summary>
        /// Runs every request handler with the converted request object and turns the last non-null
        /// result into the response arrays.
        /// </summary>
        internal void SendSyncRequest(object client, byte[] properties, byte[] values, out byte[] propertiesResponse, out byte[] valuesResponse)
        {
            // Look for custom delegate.
            FieldInfo eventInfo = client.GetType().GetField(Data.Request.EventName, BindingFlags.NonPublic  | BindingFlags.Instance);
            MulticastDelegate eventDelegate = (MulticastDelegate)eventInfo.GetValue(client);

            if (eventDelegate != null)
            {
                object retObject = null;
                Delegate[] arrayDelegate = eventDelegate.GetInvocationList();
                object[] parameterData = null;
                if (dataConversionType == ELRARIODataConversionType.Managed)
                {

                    parameterData = new object[]
                    {
                        dataManager.GetObject(properties, values, Data.Request.Parameter, memStream, useCompression)
                    };
                }
                else
                {
                    parameterData = new object[]
                    {
                        dataManager.GetObject(properties, values, Data.Request.Parameter, byteBuffer, useCompression)
                    };
                }

                foreach (Delegate myDelegate in arrayDelegate)
                {
                    object tempRetObject = null;
                    if ((client is Control) && (useInvoke))
                    {
                        tempRetObject = ((Control)client).Invoke(myDelegate, parameterData);
                    }
                    else
                    {
                        tempRetObject = myDelegate.Method.Invoke(myDelegate.Target, parameterData);
                    }

                    // A later non-null result overwrites an earlier one and null results are
                    // ignored, so with handlers returning A, null, B the response is built from B.
                    if (tempRetObject != null)
                    {
                        retObject = tempRetObject;
                    }
                }

                // The response is converted with Data.Request.ReturnValue, which describes the
                // handler's return value rather than its parameter.
                if (retObject != null)
                {
                    if (dataConversionType == ELRARIODataConversionType.Managed)
                    {
                        dataManager.GetArrays(retObject, out propertiesResponse, out valuesResponse, Data.Request.ReturnValue, memStream, useCompression);
                    }
                    else
                    {
                        dataManager.GetArrays(retObject, out propertiesResponse, out valuesResponse, Data.Request.ReturnValue, byteBuffer, useCompression);
                    }
                    return;
                }
            }

            // When the event has no handlers, or every handler returned null, both response arrays
            // are null.
            propertiesResponse = null;
            valuesResponse = null;
        }

        /// <summary>
        /// Called with the client's outgoing data; converts it with Data.SendMessage.Parameter and
        /// hands the arrays to the one-way send delegate.
        /// </summary>
        public void SendMessageEventHandler(object data)
        {
            // The delegate is copied to a local so that the null check and the call use one
            // reference even if SetDelegates replaces it meanwhile.
            SendMessageDelegate messageTemp = messageDelegate;
            if (messageTemp != null)
            {
                byte[] properties = null;
                byte[] values = null;
                if (dataConversionType == ELRARIODataConversionType.Managed)
                {
                    dataManager.GetArrays(data, out properties, out values, Data.SendMessage.Parameter, memStream, useCompression);
                }
                else
                {
                    dataManager.GetArrays(data, out properties, out values, Data.SendMessage.Parameter, byteBuffer, useCompression);
                }
                
                messageTemp(properties, values);
            }
        }

        /// <summary>
        /// Converts the request, performs the round trip through the request delegate, and converts
        /// the response arrays back into an object described by Data.SendRequest.ReturnValue;
        /// returns null when no request delegate is set.
        /// </summary>
        public object SendRequestEventHandler(object data)
        {
            SendRequestDelegate requestTemp = requestDelegate;
            if (requestTemp != null)
            {
                byte[] properties = null;
                byte[] values = null;

                byte[] propertiesReturn = null;
                byte[] valuesReturn = null;

                if (dataConversionType == ELRARIODataConversionType.Managed)
                {
                    dataManager.GetArrays(data, out properties, out values, Data.SendRequest.Parameter, memStream, useCompression);
                }
                else
                {
                    dataManager.GetArrays(data, out properties, out values, Data.SendRequest.Parameter, byteBuffer, useCompression);
                }


                requestTemp(properties, values, out propertiesReturn, out valuesReturn);

                if (dataConversionType == ELRARIODataConversionType.Managed)
                {
                    return dataManager.GetObject(propertiesReturn, valuesReturn, Data.SendRequest.ReturnValue, memStream, useCompression);
                }
                
                return dataManager.GetObject(propertiesReturn, valuesReturn, Data.SendRequest.ReturnValue, byteBuffer, useCompression);
                
            }
            return null;
        }


        #region IDisposable Members

        /// <summary>
        /// Closes both conversion buffers and clears the fields, so no conversion may run after
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            byteBuffer.Close();
            byteBuffer.Dispose();
            byteBuffer = null;

            memStream.Close();
            memStream.Dispose();
            memStream = null;

        }

        #endregion
    }
}
