using System;

namespace ELRARIO
{
    public class ELRARIOManager
    {
        private ELRARIO.Attributes.Common.ELRARIOLockType lockType;
        /// <summary>Lock object for providers dictionary.</summary>
        private ELRARIO.Internal.Monitor.IMonitor monitorProviders;
        /// <summary>Lock object for consumers dictionary.</summary>
        private ELRARIO.Internal.Monitor.IMonitor monitorConsumers;
        /// <summary>Lock object for servers dictionary.</summary>
        private ELRARIO.Internal.Monitor.IMonitor monitorServers;
        /// <summary>Lock object for clients dictionary.</summary>
        private ELRARIO.Internal.Monitor.IMonitor monitorClients;
        private bool useInvoke;
        private bool useCompression;
        private long reconnectionInterval;
        private long resubscriptionInterval;
        private string feedAdapterPath;
        private ELRARIO.Internal.Logging.Logger logger;
        private ELRARIO.Attributes.CSSA.ELRARIOModeType modeType;
        private ELRARIO.Attributes.Common.ELRARIODataConversionType dataConversionType;
        private string defaultClientKey;
        private string defaultServerKey;
        private static object managerLocker;
        private static ELRARIO.ELRARIOManager manager;
        private System.Collections.Generic.Dictionary<ELRARIO.Internal.RefererenceWrapper, ELRARIO.Internal.SOA.ProviderValidationStorage> providers;
        private System.Collections.Generic.Dictionary<ELRARIO.Internal.RefererenceWrapper, ELRARIO.Internal.SOA.ConsumerValidationStorage> consumers;
        private System.Collections.Generic.Dictionary<ELRARIO.Internal.RefererenceWrapper, ELRARIO.Internal.MH.Server.MHServer> servers;
        private System.Collections.Generic.Dictionary<ELRARIO.Internal.RefererenceWrapper, ELRARIO.Internal.MH.Client.MHClient> clients;
        private readonly System.Collections.Generic.Dictionary<string, ELRARIO.Internal.MH.Subscriber.MHConsumerFeed> consumerFeeds;
        private ELRARIO.Internal.Validation.ValidationManager validationManager;
        /// <summary>static constructor to load the appropriate 32 bit or 64 bit MHStaticInterface.</summary>
        static ELRARIOManager()
        {
            ELRARIOManager.managerLocker = new object();
            System.String mhLib = "ELRARIO.x86.QuaneRiaAPI.dll";
            // IntPtr.Size is 8 only in a 64-bit process, so the x64 native library is picked there
            // and the x86 one otherwise.
            if (System.IntPtr.Size == 8)
            //means a 64 bit process
            {
                mhLib = "ELRARIO.x64.QuaneRiaAPI.dll";
            }
            // An empty result means nothing was copied, and the explicit native load below is
            // skipped.
            System.String libToUse = ELRARIO.Internal.DLLManager.LoadLibrary(mhLib, "QuaneRiaAPI.dll");
            if (!System.String.IsNullOrEmpty(libToUse))
            {
                //have to call LoadLibrary because we are copying native libs with different names to a temp dir
                ELRARIOManager.LoadLibrary(libToUse);
            }
            // This runs once per AppDomain, before the first Manager access, so a licensing
            // failure surfaces as a TypeInitializationException on any static member of this
            // class.
            QuaneRia.OTS.Licensing.EnterSimpleLicensing(ELRARIO.Internal.MainAttributes.LicenseCRC, "ELRARIO is missing license.");
        }
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern System.IntPtr LoadLibrary(System.String dllToLoad);
        /// <summary>
        /// Private so the only instance is the one created lazily by Manager; every setting starts
        /// from the MainAttributes defaults.
        /// </summary>
        private ELRARIOManager()
        {
            providers = new System.Collections.Generic.Dictionary<ELRARIO.Internal.RefererenceWrapper, ELRARIO.Internal.SOA.ProviderValidationStorage>();
            consumers = new System.Collections.Generic.Dictionary<ELRARIO.Internal.RefererenceWrapper, ELRARIO.Internal.SOA.ConsumerValidationStorage>();
            servers = new System.Collections.Generic.Dictionary<ELRARIO.Internal.RefererenceWrapper, ELRARIO.Internal.MH.Server.MHServer>();
            clients = new System.Collections.Generic.Dictionary<ELRARIO.Internal.RefererenceWrapper, ELRARIO.Internal.MH.Client.MHClient>();
            consumerFeeds = new System.Collections.Generic.Dictionary<string, ELRARIO.Internal.MH.Subscriber.MHConsumerFeed>();
            this.lockType = Internal.MainAttributes.LockType;
            this.useInvoke = Internal.MainAttributes.UseInvoke;
            this.useCompression = Internal.MainAttributes.UseCompression;
            this.reconnectionInterval = Internal.MainAttributes.ReconnectionInterval;
            this.resubscriptionInterval = Internal.MainAttributes.ResubscriptionInterval;
            this.feedAdapterPath = Internal.MainAttributes.FeedAdapterPath;
            this.logger = new Internal.Logging.Logger();
            this.validationManager = new Internal.Validation.ValidationManager(this.logger);
            // Each registry gets its own monitor, so registering a server never waits on a
            // provider registration, and the reverse.
            this.monitorProviders = Internal.MainAttributes.GetMonitor(this.lockType);
            this.monitorConsumers = Internal.MainAttributes.GetMonitor(this.lockType);
            this.monitorServers = Internal.MainAttributes.GetMonitor(this.lockType);
            this.monitorClients = Internal.MainAttributes.GetMonitor(this.lockType);
            this.modeType = Internal.MainAttributes.ModeType;
            this.dataConversionType = Internal.MainAttributes.DataConvertionType;
            this.defaultClientKey = ELRARIO.Internal.DefaultsAndConstants.defaultClientKey;
            this.defaultServerKey = ELRARIO.Internal.DefaultsAndConstants.defaultServerKey;
        }
        /// <summary>Gets the ELRARIO Manager instance. Use this to call the methods of ELRARIO.NET API!</summary>
        /// <value>ELRARIO Manager instance.</value>
        public static ELRARIO.ELRARIOManager Manager
        {
            // The lock makes creation happen once even when several threads ask for the instance
            // at the same time.
            get
            {
                lock (ELRARIOManager.managerLocker)
                {
                    if (ELRARIOManager.manager == null)
                    {
                        ELRARIOManager.manager = new ELRARIOManager();
                    }
                    return ELRARIOManager.manager;
                }
            }
        }
        /// <summary>Gets or sets the current lock type to use when registering service providers or consumers.</summary>
        public ELRARIO.Attributes.Common.ELRARIOLockType LockType
        {
            get
            {
                return lockType;
            }
            // Each old monitor is held while its replacement is assigned, so a registration
            // already inside that monitor finishes before the swap. A caller that read the old
            // field just before the swap may still enter the old monitor afterwards.
            set
            {
                // Setting the same lock type again keeps the existing monitors rather than
                // rebuilding them.
                if (lockType == value)
                {
                    return;
                }
                lockType = value;
                ELRARIO.Internal.Monitor.IMonitor oldMonitorProviders = this.monitorProviders;
                oldMonitorProviders.Enter();
                try
                {
                    this.monitorProviders = Internal.MainAttributes.GetMonitor(this.lockType);
                }
                finally
                {
                    oldMonitorProviders.Exit();
                }
                ELRARIO.Internal.Monitor.IMonitor oldMonitorConsumers = this.monitorConsumers;
                oldMonitorConsumers.Enter();
                try
                {
                    this.monitorConsumers = Internal.MainAttributes.GetMonitor(this.lockType);
                }
                finally
                {
                    oldMonitorConsumers.Exit();
                }
                ELRARIO.Internal.Monitor.IMonitor oldMonitorServers = this.monitorServers;
                oldMonitorServers.Enter();
                try
                {
                    this.monitorServers = Internal.MainAttributes.GetMonitor(this.lockType);
                }
                finally
                {
                    oldMonitorServers.Exit();
                }
                ELRARIO.Internal.Monitor.IMonitor oldMonitorClients = this.monitorClients;
                oldMonitorClients.Enter();
                try
                {
                    this.monitorClients = Internal.MainAttributes.GetMonitor(this.lockType);
                }
                finally
                {
                    oldMonitorClients.Exit();
                }
            }
        }
        /// <summary>Gets or sets the current DataConvertionType to use.</summary>
        /// <value>Gets or sets the current DataConvertionType to use.</value>
        public ELRARIO.Attributes.Common.ELRARIODataConversionType DataConvertionType
        {
            get { return this.dataConversionType; }
            set
            {
                dataConversionType = value;
            }
        }
        /// <summary>Gets or sets the value determining if the ELRARIO framework should use the "Invoke" method of the registered ELRARIO providers or consumers. In case of Windows applications, this will marshal the calls back to the main thread.</summary>
        public bool UseInvoke
        {
            get
            {
                return this.useInvoke;
            }
            set
            {
                this.useInvoke = value;
            }
        }
        /// <summary>Gets or sets whether messages are compressed.</summary>
        public bool UseCompression
        {
            get
            {
                return this.useCompression;
            }
            set
            {
                this.useCompression = value;
            }
        }
        /// <summary>Gets or sets the reconnection interval. If for some reason a connection is lost during the communication, it will try to reconnect after this interval occured.</summary>
        /// <value>Gets or sets the reconnection interval. If for some reason a connection is lost during the communication, it will try to reconnect after this interval occured.</value>
        public long ReconnectionInterval
        {
            get
            {
                return this.reconnectionInterval;
            }
            set
            {
                // Zero and negative values are rejected; any positive value is accepted unchanged.
                if (value <= 0)
                {
                    throw new ELRARIO.Exceptions.ELRARIOInvalidArgumentException("\"ReconnectionInterval\" is invalid. It must be a positive intiger.", "ReconnectionInterval");
                }
                this.reconnectionInterval = value;
            }
        }
        /// <summary>Gets or sets the resubscribe interval. If a feed adapter fails to generate data because of some exception, the feed will be stopped and restarted after this interval.</summary>
        /// <value>Gets or sets the resubscribe interval. If a feed adapter fails to generate data because of some exception, the feed will be stopped and restarted after this interval.</value>
        public long ResubscriptionInterval
        {
            get
            {
                return this.resubscriptionInterval;
            }
            set
            {
                // Same rule as ReconnectionInterval: zero and negative values throw and the stored
                // value stays as it was.
                if (value <= 0)
                {
                    throw new ELRARIO.Exceptions.ELRARIOInvalidArgumentException("\"ResubscriptionInterval\" is invalid. It must be a positive integer.", "ResubscriptionInterval");
                }
                this.resubscriptionInterval = value;
            }
        }
        /// <summary>Gets or sets the path where the feed adapter can be found. This must be a valid file path.</summary>
        /// <value>Gets or sets the path where the feed adapter can be found. This must be a valid file path.</value>
        public string FeedAdapterPath
        {
            get
            {
                // The internal default path is reported as a display path, so a caller who reads
                // this and writes it back must pass a path that exists on disk.
                if (feedAdapterPath == ELRARIO.Internal.DefaultsAndConstants.DefaultFeedAdapterPath)
                {
                    return ELRARIO.Internal.DefaultsAndConstants.defaultFeedAdapterDisplayPath;
                }
                else
                {
                    return this.feedAdapterPath;
                }
            }
            set
            {
                // File.Exists returns false for null, empty or inaccessible paths, so all of those
                // throw here.
                if (!System.IO.File.Exists(value))
                {
                    throw new ELRARIO.Exceptions.ELRARIOInvalidArgumentException("\"FeedAdapterPath\" is invalid. It must point to an existing file.", "FeedAdapterPath");
                }
                this.feedAdapterPath = value;
            }
        }
        /// <summary>Gets or sets the lowest debug level for the logger.</summary>
        public ELRARIO.Attributes.Common.ELRARIOLoggingLevel DebugLevelMin
        {
            get
            {
                return this.logger.DebugLevelMin;
            }
            set
            {
                this.logger.DebugLevelMin = value;
            }
        }
        /// <summary>Gets or sets the highest debug level for the logger.</summary>
        public ELRARIO.Attributes.Common.ELRARIOLoggingLevel DebugLevelMax
        {
            get
            {
                return this.logger.DebugLevelMax;
            }
            set
            {
                this.logger.DebugLevelMax = value;
            }
        }
        /// <summary>Gets or sets the lowest roller level for the logger.</summary>
        public ELRARIO.Attributes.Common.ELRARIOLoggingLevel RollerLevelMin
        {
            get
            {
                return this.logger.RollerLevelMin;
            }
            set
            {
                this.logger.RollerLevelMin = value;
            }
        }
        /// <summary>Gets or sets the highest roller level for the logger.</summary>
        public ELRARIO.Attributes.Common.ELRARIOLoggingLevel RollerLevelMax
        {
            get
            {
                return this.logger.RollerLevelMax;
            }
            set
            {
                this.logger.RollerLevelMax = value;
            }
        }
        /// <summary>Gets or sets the custom log file name.</summary>
        /// <value>Gets or sets the custom log file name.</value>
        public string LogFileName
        {
            get
            {
                return this.logger.LogFileName;
            }
            set
            {
                this.logger.LogFileName = value;
            }
        }
        /// <summary>Gets or sets the mode type to use in the framework meaning use of authentication and encryption.</summary>
        public ELRARIO.Attributes.CSSA.ELRARIOModeType ModeType
        {
            get
            {
                return this.modeType;
            }
            set
            {
                this.modeType = value;
            }
        }
        /// <summary>Gets or sets the default server key to use when registering session servers. Has to be set before registering the servders in NonSecure mode.</summary>
        public string DefaultServerKey
        {
            get
            {
                return this.defaultServerKey;
            }
            set
            {
                this.defaultServerKey = value;
            }
        }
        /// <summary>Gets or sets the default client key to use when registering session clients. Has to be set before registering the clients in NonSecure mode.</summary>
        public string DefaultClientKey
        {
            get
            {
                return this.defaultClientKey;
            }
            set
            {
                this.defaultClientKey = value;
            }
        }
        /// <summary>Register the specified session server. Once this method was called with the specified service provider instance, it can be used to send and receive messages from registered session clients.</summary>
        public void RegisterSessionServer(object sessionServer)
        {
            if (sessionServer == null)
            {
                throw new System.ArgumentNullException("sessionServer");
            }
            Internal.RefererenceWrapper refWrapper = new ELRARIO.Internal.RefererenceWrapper(sessionServer);
            // Validation runs outside the lock and reads the current mode, keys and flags, so a
            // setting changed after this call does not affect a server that is already registered.
            Internal.Validation.CSSA.ServerValidationStorage storage = validationManager.ValidateServer(sessionServer, modeType, defaultServerKey, useInvoke, useCompression, dataConversionType);
            monitorServers.Enter();
            try
            {
                if (servers.ContainsKey(refWrapper))
                {
                    throw new System.ArgumentException("Session server has already been registered.");
                }
                Internal.MH.Server.MHServer mhServer = null;
                // Each mode maps to a pair of flags, secure then authentication. NonSecure, and
                // any unlisted value, falls through to the plain listener with neither.
                switch (this.modeType)
                {
                    case Attributes.CSSA.ELRARIOModeType.NonSecureAuthentication: mhServer = new Internal.MH.Server.MHServerListenerSecure(refWrapper, storage, this.logger, false, true); break;
                    case Attributes.CSSA.ELRARIOModeType.Secure: mhServer = new Internal.MH.Server.MHServerListenerSecure(refWrapper, storage, this.logger, true, false); break;
                    case Attributes.CSSA.ELRARIOModeType.SecureAuthentication: mhServer = new Internal.MH.Server.MHServerListenerSecure(refWrapper, storage, this.logger, true, true); break;
                    case Attributes.CSSA.ELRARIOModeType.NonSecure:
                    default: mhServer = new Internal.MH.Server.MHServerListener(refWrapper, storage, this.logger); break;
                }
                // Start runs before Add, so a server whose start throws is never recorded and the
                // same instance can be registered again later.
                mhServer.Start();
                servers.Add(refWrapper, mhServer);
            }
            finally
            {
                monitorServers.Exit();
            }
        }
        /// <summary>Unregister the specified session server, that was registered before using the RegisterSessionServer method. Once this method was called with the specified session server instance, it is removed from the framework, and cannot be used for communication with any clients.</summary>
        public void UnregisterSessionServer(object sessionServer)
        {
            if (sessionServer == null)
            {
                throw new System.ArgumentNullException("sessionServer");
            }
            Internal.RefererenceWrapper refWrapper = new ELRARIO.Internal.RefererenceWrapper(sessionServer);
            monitorServers.Enter();
            try
            {
                Internal.MH.Server.MHServer server = null;
                // An unknown instance is ignored without an error, so calling this twice is
                // harmless.
                if (servers.TryGetValue(refWrapper, out server))
                {
                    server.Stop();
                    servers.Remove(refWrapper);
                }
            }
            finally
            {
                monitorServers.Exit();
            }
        }
        /// <summary>Register the specified session client. Once this method was called with the specified service provider instance, it can be used to send and receive messages from registered session servers.</summary>
        public void RegisterSessionClient(object sessionClient)
        {
            if (sessionClient == null)
            {
                throw new System.ArgumentNullException("sessionClient");
            }
            Internal.RefererenceWrapper refWrapper = new ELRARIO.Internal.RefererenceWrapper(sessionClient);
            // The client is validated with the default client key in the same way the server uses
            // the default server key.
            Internal.Validation.CSSA.ClientValidationStorage storage = validationManager.ValidateClient(sessionClient, modeType, defaultClientKey, useInvoke, useCompression, dataConversionType);
            monitorClients.Enter();
            try
            {
                if (clients.ContainsKey(refWrapper))
                {
                    throw new System.ArgumentException("Session client has already been registered.");
                }
                Internal.MH.Client.MHClient mhClient = null;
                switch (this.modeType)
                {
                    // Uses the same mode-to-flags mapping as RegisterSessionServer; both sides
                    // must use the same mode to talk to each other.
                    case Attributes.CSSA.ELRARIOModeType.NonSecureAuthentication: mhClient = new Internal.MH.Client.MHClientListenerSecure(refWrapper, storage, this.logger, false, true); break;
                    case Attributes.CSSA.ELRARIOModeType.Secure: mhClient = new Internal.MH.Client.MHClientListenerSecure(refWrapper, storage, this.logger, true, false); break;
                    case Attributes.CSSA.ELRARIOModeType.SecureAuthentication: mhClient = new Internal.MH.Client.MHClientListenerSecure(refWrapper, storage, this.logger, true, true); break;
                    case Attributes.CSSA.ELRARIOModeType.NonSecure:
                    default: mhClient = new Internal.MH.Client.MHClientListener(refWrapper, storage, this.logger); break;
                }
                // Start runs before Add, so a failed start leaves nothing registered.
                mhClient.Start();
                clients.Add(refWrapper, mhClient);
            }
            finally
            {
                monitorClients.Exit();
            }
        }
        /// <summary>Unregister the specified session client, that was registered before using the RegisterSessionClient method. Once this method was called with the specified session client instance, it is removed from the framework, and cannot be used for communication with any servers.</summary>
        public void UnregisterSessionClient(object sessionClient)
        {
            if (sessionClient == null)
            {
                throw new System.ArgumentNullException("sessionClient");
            }
            Internal.RefererenceWrapper refWrapper = new ELRARIO.Internal.RefererenceWrapper(sessionClient);
            monitorClients.Enter();
            try
            {
                Internal.MH.Client.MHClient client = null;
                if (clients.TryGetValue(refWrapper, out client))
                {
                    client.Stop();
                    clients.Remove(refWrapper);
                }
            }
            finally
            {
                monitorClients.Exit();
            }
        }
        /// <summary>Register the specified service provider. Once this method was called with the specified service provider instance, it can be used to send messages to registered service consumers.</summary>
        public void RegisterServiceProvider(object serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new System.ArgumentNullException("serviceProvider");
            }
            Internal.RefererenceWrapper refWrapper = new ELRARIO.Internal.RefererenceWrapper(serviceProvider);
            // Unlike servers, the provider monitor is also passed to validation and to the
            // publisher manager, so they can take the same lock later.
            Internal.SOA.ProviderValidationStorage storage = validationManager.ValidateProvider(serviceProvider, useInvoke, useCompression, dataConversionType, monitorProviders);
            monitorProviders.Enter();
            try
            {
                if (providers.ContainsKey(refWrapper))
                {
                    throw new System.ArgumentException("Service provider has already been registered.");
                }
                // The storage is handed to the publisher manager before the dictionary entry
                // exists; if AddStorage throws, the provider is not recorded.
                Internal.MH.Publisher.MHProviderManager.AddStorage(storage, refWrapper, monitorProviders, logger, reconnectionInterval, feedAdapterPath);
                providers.Add(refWrapper, storage);
            }
            finally
            {
                monitorProviders.Exit();
            }
        }
        /// <summary>Unregister the specified service provider, that was registered before using the RegisterProvider method. Once this method was called with the specified service provider instance, it is removed from the framework, and cannot be used for communication.</summary>
        public void UnregisterServiceProvider(object serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new System.ArgumentNullException("serviceProvider");
            }
            Internal.RefererenceWrapper refWrapper = new ELRARIO.Internal.RefererenceWrapper(serviceProvider);
            monitorProviders.Enter();
            try
            {
                Internal.SOA.ProviderValidationStorage storage = null;
                if (providers.TryGetValue(refWrapper, out storage))
                {
                    // The storage is detached from the publisher before it is disposed, so it is
                    // removed from the publisher before its resources are released.
                    Internal.MH.Publisher.MHProviderManager.RemoveStorage(storage, logger);
                    providers.Remove(refWrapper);
                    storage.Dispose();
                    storage = null;
                }
            }
            finally
            {
                monitorProviders.Exit();
            }
        }
        /// <summary>Register the specified service consumer. Once this method was called with the specified service consumer instance, it can be used to receive messages from registered service providers.</summary>
        public void RegisterServiceConsumer(object serviceConsumer)
        {
            if (serviceConsumer == null)
            {
                throw new System.ArgumentNullException("serviceConsumer");
            }
            Internal.RefererenceWrapper refWrapper = new ELRARIO.Internal.RefererenceWrapper(serviceConsumer);
            Internal.SOA.ConsumerValidationStorage storage = validationManager.ValidateConsumer(serviceConsumer, useInvoke, useCompression, dataConversionType);
            monitorConsumers.Enter();
            try
            {
                if (consumers.ContainsKey(refWrapper))
                {
                    throw new System.ArgumentException("Service provider has already been registered.");
                }
                // Consumers also get the resubscription interval, which providers do not use.
                Internal.MH.Subscriber.MHConsumerManager.AddStorage(storage, refWrapper, monitorConsumers, logger, reconnectionInterval, resubscriptionInterval, feedAdapterPath);
                consumers.Add(refWrapper, storage);
            }
            finally
            {
                monitorConsumers.Exit();
            }
        }
        /// <summary>Unregister the specified service consumer, that was registered before using the RegisterConsumer method. Once this method was called with the specified service consumer instance, it is removed from the framework, and cannot be used for communication.</summary>
        public void UnregisterServiceConsumer(object serviceConsumer)
        {
            if (serviceConsumer == null)
            {
                throw new System.ArgumentNullException("serviceConsumer");
            }
            Internal.RefererenceWrapper refWrapper = new ELRARIO.Internal.RefererenceWrapper(serviceConsumer);
            monitorConsumers.Enter();
            try
            {
                Internal.SOA.ConsumerValidationStorage storage = null;
                if (consumers.TryGetValue(refWrapper, out storage))
                {
                    // Same order as provider removal: detach first, then remove the entry, then
                    // dispose.
                    Internal.MH.Subscriber.MHConsumerManager.RemoveStorage(storage, logger);
                    consumers.Remove(refWrapper);
                    storage.Dispose();
                    storage = null;
                }
            }
            finally
            {
                monitorConsumers.Exit();
            }
        }
        /// <summary>Generates the keys for the communication with Client/Server integrations.</summary>
        public static void GenerateKeys(ELRARIO.EncryptionKeySize keySize, out System.String clientEncryptKey, out System.String serverDecryptKey)
        {
            Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator serverKeyGenerator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            serverKeyGenerator.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), (System.Int32)keySize));
            Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair serverKeyPair = serverKeyGenerator.GenerateKeyPair();
            // The second pair is the client's. Its private key is encrypted with the server's
            // public key, so only the server's private key can open it.
            Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair clientKeyPair = serverKeyGenerator.GenerateKeyPair();
            Org.BouncyCastle.Asn1.Pkcs.PrivateKeyInfo privateKeyDataStructure = Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(clientKeyPair.Private);
            System.Byte[] privateKeyInfoBytes = privateKeyDataStructure.ToAsn1Object().GetDerEncoded();
            System.Byte[] privateKeyInfoBytesEncrypted = QuaneRia.Utils.SecurityManager.EncryptASK(privateKeyInfoBytes, serverKeyPair.Public);
            Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo publicKeyDataStructure = Org.BouncyCastle.X509.SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(clientKeyPair.Public);
            System.Byte[] publicKeyInfoBytes = publicKeyDataStructure.ToAsn1Object().GetDerEncoded();
            Org.BouncyCastle.Asn1.Pkcs.PrivateKeyInfo privateKeyDataStructureServer = Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(serverKeyPair.Private);
            System.Byte[] privateKeyInfoBytesServer = privateKeyDataStructureServer.ToAsn1Object().GetDerEncoded();
            Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo publicKeyDataStructureServer = Org.BouncyCastle.X509.SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(serverKeyPair.Public);
            System.Byte[] publicKeyInfoBytesServer = publicKeyDataStructureServer.ToAsn1Object().GetDerEncoded();
            // SoapHexBinary writes each byte as two uppercase hex digits, for example bytes {0x0A,
            // 0xFF} become "0AFF". The '-' separator therefore never occurs inside a part.
            System.String privateKeyInfoBytesEncryptedHexBinary = new System.Runtime.Remoting.Metadata.W3cXsd2001.SoapHexBinary(privateKeyInfoBytesEncrypted).ToString();
            System.String publicKeyInfoBytesHexBinary = new System.Runtime.Remoting.Metadata.W3cXsd2001.SoapHexBinary(publicKeyInfoBytes).ToString();
            System.String privateKeyInfoBytesHexBinary = new System.Runtime.Remoting.Metadata.W3cXsd2001.SoapHexBinary(privateKeyInfoBytesServer).ToString();
            System.String publicKeyInfoBytesHexBinaryServer = new System.Runtime.Remoting.Metadata.W3cXsd2001.SoapHexBinary(publicKeyInfoBytesServer).ToString();
            // The server key is the server's private key, then '-', then the client's public key.
            serverDecryptKey = privateKeyInfoBytesHexBinary + "-" + publicKeyInfoBytesHexBinary;
            // The client key is the encrypted client private key, then '-', then the server's
            // public key.
            clientEncryptKey = privateKeyInfoBytesEncryptedHexBinary + "-" + publicKeyInfoBytesHexBinaryServer;
        }
    }
}
