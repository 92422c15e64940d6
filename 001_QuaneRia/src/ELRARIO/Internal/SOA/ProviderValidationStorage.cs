/*
 * Holds one provider's attribute settings and routes its data outward: EventHandler converts an
 * event payload into property and value byte arrays and passes them to the MHProviderSecurity set
 * by SetReceiver, while CallNewConsumer raises the provider's new-consumer event by reflection.
 * The receiver is read under the shared monitor and skipped when it is absent or has no
 * connection, so events raised before SetReceiver, or after the connection closes, are dropped.
 * Conversion goes through a MemoryStream or a ByteBuffer depending on the conversion type; both
 * are owned here and released by Dispose.
 */
using ELRARIO.Attributes.Common;
using ELRARIO.Internal.Convertion;
using ELRARIO.Internal.MH.Publisher;
using ELRARIO.Internal.Monitor;
using ELRARIO.Internal.Validation.Common;
using QuaneRia.OTS;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace ELRARIO.Internal.SOA
{
    internal class ProviderValidationStorage : IDisposable
    {
        private MHProviderSecurity mhSecurity;
        private DataConvertionManager dataManager;
        private IMonitor monitor;

        //Setting from the attributes
        private bool useInvoke = DefaultsAndConstants.defaultUseInvoke;
        private bool useCompression = DefaultsAndConstants.defaultUseCompression;
        private ELRARIODataConversionType dataConversionType = DefaultsAndConstants.defaultDataConversionType;
        private string serviceName = String.Empty;
        private string serviceURL = String.Empty;
        private string eventTopic = String.Empty;
        private MemoryStream memStream = new MemoryStream();
        private ByteBuffer byteBuffer = ByteBuffer.Create();

        internal ProviderValidationStorage(
            bool invoke, bool compression, ELRARIODataConversionType conversionType,
            string name, string url, string topic,
            IMonitor mon, DataConvertionManager manager)
        {
            useInvoke = invoke;
            useCompression = compression;
            dataConversionType = conversionType;
            serviceName = name;
            serviceURL = url;
            eventTopic = topic;
            monitor = mon;
            dataManager = manager;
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

        internal string EventTopic
        {
            get
            {
                return eventTopic;
            }
        }

        /// <summary>
        /// Describes the event payload; its Parameter tells the converter how to turn the data
        /// object into arrays, and EventHandler reads it without a null check, so it must be set
        /// before events arrive.
        /// </summary>
        internal DelegateStorage Data { get; set; }

        internal DelegateStorage NewConsumer { get; set; }

        internal void SetReceiver(MHProviderSecurity security)
        {
            mhSecurity = security;
        }

        internal void CallNewConsumer(object provider, string name)
        {
            // With no new-consumer event configured, nothing is raised.
            if (NewConsumer == null)
            {
                return;
            }

            // Look for custom delegate.
            FieldInfo eventInfo = provider.GetType().GetField(NewConsumer.EventName, BindingFlags.NonPublic | BindingFlags.Instance);
            MulticastDelegate eventDelegate = (MulticastDelegate)eventInfo.GetValue(provider);

            if (eventDelegate != null)
            {
                Delegate[] arrayDelegate = eventDelegate.GetInvocationList();
                object[] parameterData = new object[]
                    {
                        name
                    };

                foreach (Delegate myDelegate in arrayDelegate)
                {
                    // Handlers are marshalled to the control's thread with Control.Invoke only
                    // when the provider is a Windows Forms control and invoke is enabled;
                    // otherwise each runs on the calling thread through reflection.
                    if ((provider is Control) && (useInvoke))
                    {
                        ((Control)provider).Invoke(myDelegate, parameterData);
                    }
                    else
                    {
                        myDelegate.Method.Invoke(myDelegate.Target, parameterData);
                    }
                }
            }
        }

        public void EventHandler(object data)
        {
            MHProviderSecurity securityTemp = null;
            monitor.Enter();
            try
            {
                // The receiver is copied under the lock so that the send below uses the reference
                // read here, even if it changes afterwards.
                securityTemp = mhSecurity;
                if ((securityTemp == null) || (!securityTemp.HasConnection))
                {
                    return;
                }
            }
            finally
            {
                monitor.Exit();
            }

            byte[] properties = null;
            byte[] values = null;
            // Managed conversion works through the MemoryStream, any other type through the
            // ByteBuffer; both buffers are fields reused on every call.
            if (dataConversionType == ELRARIODataConversionType.Managed)
            {
                dataManager.GetArrays(data, out properties, out values, Data.Parameter, memStream, useCompression);
            }
            else
            {
                dataManager.GetArrays(data, out properties, out values, Data.Parameter, byteBuffer, useCompression);
            }

            securityTemp.SendMessage(properties, values);
        }

        #region IDisposable Members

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
