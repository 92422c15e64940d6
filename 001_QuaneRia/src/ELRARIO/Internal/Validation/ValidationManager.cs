/*
 * Turns a registered object into a validation storage for one of four roles: provider, consumer,
 * server or client. Each Validate method follows the same order. It reads the runtime type and
 * checks its class attribute with that role's validator. It then reflects fields, properties and
 * events into out values, validates those values as they are passed to the storage constructor,
 * and sets the storage's Data from delegate validation. The provider, server and client paths then
 * hand the finished storage to InitializeEvents. One DataConvertionManager created in the
 * constructor is shared by every storage this manager returns.
 */
using System;
using ELRARIO.Internal.Monitor;
using ELRARIO.Internal.Convertion;
using ELRARIO.Internal.Validation.SOA;
using ELRARIO.Internal.Validation.CSSA;
using ELRARIO.Internal.Validation.Common;
using ELRARIO.Internal.SOA;
using ELRARIO.Attributes.SOA;
using ELRARIO.Attributes.Common;
using ELRARIO.Attributes.CSSA;
using ELRARIO.Internal.Logging;

namespace ELRARIO.Internal.Validation
{
    /// <summary>
    /// Validation Manager for validating different ELRARIO types.
    /// </summary>
    class ValidationManager
    {
        private Logger logger;
        /// <summary>
        /// This single instance goes into every storage built here, so all validated objects share
        /// one conversion manager.
        /// </summary>
        private DataConvertionManager dataManager;
        private FieldsAndPropertiesValidator fieldsAndPropsValidator;
        private EventValidator eventValidator;
        private ProviderValidator providerValidator;
        private ConsumerValidator consumerValidator;
        private ServerValidator serverValidator;
        private ClientValidator clientValidator;

        /// <summary>
        /// Constructor of the validation manager
        /// </summary>
        /// <param name="log">the logger</param>
        internal ValidationManager(Logger log)
        {
            // Every helper below receives this same logger, so all of them log to one sink.
            this.logger = log;
            this.dataManager = new DataConvertionManager(log);
            this.fieldsAndPropsValidator = new FieldsAndPropertiesValidator(log);
            this.providerValidator = new ProviderValidator(log);
            this.consumerValidator = new ConsumerValidator(log);
            this.eventValidator = new EventValidator(log);
            this.serverValidator = new ServerValidator(log);
            this.clientValidator = new ClientValidator(log);
        }

        /// <summary>
        /// Provider Validator to get the provider storage
        /// </summary>
        /// <param name="provider">the registered provider</param>
        /// <param name="useInvoke">whether to use invoke for all events or not</param>
        /// <param name="useCompression">whether to use compression or not</param>
        /// <param name="conversionType">the conversion type</param>
        /// <returns>The validated provider storage</returns>
        internal ProviderValidationStorage ValidateProvider(Object provider, bool useInvoke, bool useCompression, ELRARIODataConversionType conversionType, IMonitor monitor)
        {
            // A null provider throws NullReferenceException here, before any attribute is checked.
            Type type = provider.GetType();

            ProviderValidationStorage pvStorage = null;

            ELRARIOProvider elrarioProvider = null;
            ELRARIOService elrarioProviderService = null;
            ELRARIOUrl elrarioProviderURL = null;
            ELRARIOEventTopic elrarioEventTopic = null;
            ELRARIOEvent elrarioProviderEvent = null;
            ELRARIONewConsumerEvent elrarioProviderNewConsumer = null;

            // These initial values never reach validation, because the out arguments below must
            // overwrite them.
            string serviceName = String.Empty;
            string url = String.Empty;
            string eventTopic = String.Empty;
            System.Reflection.EventInfo eventInfo = null;
            System.Reflection.EventInfo newConsumerEventInfo = null;            

            // The class-level attribute returned here is reused as an argument to
            // ValidateServiceName and ValidateURL.
            elrarioProvider = providerValidator.ReflectAndValidate(type);
            
            // This call returns an attribute and a value for each of service name, URL and event
            // topic; the six outs are matched by position, so their order must follow the
            // overload.
            fieldsAndPropsValidator.ReflectFieldsAndProperties(provider, type, out elrarioProviderService, out elrarioProviderURL, out elrarioEventTopic, out serviceName, out url, out eventTopic);
            // The provider overload also returns the new-consumer event, which the consumer path
            // does not ask for.
            eventValidator.ReflectEvents(type, out elrarioProviderEvent, out eventInfo, out elrarioProviderNewConsumer, out newConsumerEventInfo);
            
            // C# evaluates arguments left to right, so the service name, URL and event topic are
            // validated in that order before the constructor runs. Topic validation also takes the
            // event attribute and EventInfo.
            pvStorage = new ProviderValidationStorage(useInvoke, useCompression, conversionType,
                fieldsAndPropsValidator.ValidateServiceName(type.FullName, elrarioProvider, elrarioProviderService, serviceName),
                fieldsAndPropsValidator.ValidateURL(type.FullName, elrarioProvider, elrarioProviderURL, url),
                fieldsAndPropsValidator.ValidateEventTopic(type.FullName, elrarioProviderEvent, elrarioEventTopic, eventInfo, eventTopic),
                monitor, dataManager);

            // Data and NewConsumer are set after construction, because the constructor has no
            // parameters for them.
            pvStorage.Data = this.eventValidator.ValidateDelegate(type.FullName, eventInfo);
            pvStorage.NewConsumer = this.eventValidator.ValidateNewConsumerDelegate(type.FullName, newConsumerEventInfo);

            // Only the data event's EventInfo is passed here, and it is passed after Data and
            // NewConsumer are assigned, so InitializeEvents sees a fully populated storage.
            providerValidator.InitializeEvents(provider, eventInfo, pvStorage);

            return pvStorage;
        }

        /// <summary>
        /// consumer Validator to get the consumer storage
        /// </summary>
        /// <param name="consumer">the registered consumer</param>
        /// <param name="useInvoke">whether to use invoke for all events or not</param>
        /// <param name="useCompression">whether to use compression or not</param>
        /// <param name="conversionType">the conversion type</param>
        /// <returns>The validated consumer storage</returns>
        internal ConsumerValidationStorage ValidateConsumer(Object consumer, bool useInvoke, bool useCompression, ELRARIODataConversionType conversionType)
        {
            // A null consumer fails here in the same way as a null provider.
            Type type = consumer.GetType();
            
            ConsumerValidationStorage cvStorage = null;

            ELRARIOConsumer elrarioConsumer = null;
            ELRARIOService elrarioConsumerService = null;
            ELRARIOUrl elrarioConsumerURL = null;
            ELRARIOEventTopic elrarioEventTopic = null;
            ELRARIOEvent elrarioConsumerEvent = null;

            string serviceName = String.Empty;
            string url = String.Empty;
            string eventTopic = String.Empty;

            System.Reflection.EventInfo eventInfo = null;

            elrarioConsumer = consumerValidator.ReflectAndValidate(type);

            fieldsAndPropsValidator.ReflectFieldsAndProperties(consumer, type, out elrarioConsumerService, out elrarioConsumerURL, out elrarioEventTopic, out serviceName, out url, out eventTopic);
            // This overload returns only the data event; a consumer has no new-consumer event.
            eventValidator.ReflectEvents(type, out elrarioConsumerEvent, out eventInfo);
            
            // Unlike the provider storage, this constructor takes no monitor.
            cvStorage = new ConsumerValidationStorage(useInvoke, useCompression, conversionType,
                fieldsAndPropsValidator.ValidateServiceName(type.FullName, elrarioConsumer, elrarioConsumerService, serviceName),
                fieldsAndPropsValidator.ValidateURL(type.FullName, elrarioConsumer, elrarioConsumerURL, url),
                fieldsAndPropsValidator.ValidateEventTopic(type.FullName, elrarioConsumerEvent, elrarioEventTopic, eventInfo, eventTopic),
                dataManager);

            // The consumer path stops after setting Data and calls no InitializeEvents.
            cvStorage.Data = this.eventValidator.ValidateDelegate(type.FullName, eventInfo);

            return cvStorage;            
        }

        /// <summary>
        /// server Validator to get the server storage
        /// </summary>
        /// <param name="server">the registered server object</param>
        /// <param name="modeType">the server mode type</param>
        /// <param name="defaultServerKey">the default server key</param>
        /// <param name="useInvoke">whether to use invoke for all events or not</param>
        /// <param name="useCompression">whether to use compression or not</param>
        /// <param name="conversionType">the conversion type</param>
        /// <returns>The validated server storage</returns>
        internal ServerValidationStorage ValidateServer(Object server, ELRARIOModeType modeType, 
            string defaultServerKey,
            bool useInvoke, bool useCompression, ELRARIODataConversionType conversionType)
        {
            Type type = server.GetType();

            ServerValidationStorage sStorage = null;

            ELRARIOServer cpfserver = null;
            ELRARIOService cpfserverService = null;
            ELRARIOUrl cpfserverURL = null;
            ELRARIOServerDecriptKey elrarioServerServerKey = null;

            string serviceName = String.Empty;
            string url = String.Empty;
            string decryptKey = String.Empty;

            ServerEventInfo serverEventInfo = null;

            cpfserver = serverValidator.ReflectAndValidate(type);

            // In this overload the third attribute/value pair is the server decrypt key, not an
            // event topic.
            fieldsAndPropsValidator.ReflectFieldsAndProperties(server, type, out cpfserverService, out cpfserverURL, out elrarioServerServerKey, out serviceName, out url, out decryptKey);
            // The mode is passed in so event reflection can depend on it; all results come back in
            // one ServerEventInfo.
            eventValidator.ReflectEvents(type, modeType, out serverEventInfo);

            // The caller's default key is used unless the mode is secure. For example,
            // NonSecureAuthentication keeps defaultServerKey and never calls ValidateDecryptKey.
            string serverDecryptKey = defaultServerKey;

            // Both secure modes, Secure and SecureAuthentication, need the key declared on the
            // server type.
            if (modeType == ELRARIOModeType.Secure || modeType == ELRARIOModeType.SecureAuthentication)
            {
                serverDecryptKey =
                    fieldsAndPropsValidator.ValidateDecryptKey(type.FullName, cpfserver, elrarioServerServerKey, decryptKey, modeType);
            }

            // The storage receives the already chosen key, so it does not depend on the mode.
            sStorage = new ServerValidationStorage(useInvoke, useCompression, conversionType,
                fieldsAndPropsValidator.ValidateServiceName(type.FullName, cpfserver, cpfserverService, serviceName),
                fieldsAndPropsValidator.ValidateURL(type.FullName, cpfserver, cpfserverURL, url),
                serverDecryptKey,dataManager);

            // The plural ValidateDelegates checks every event gathered in serverEventInfo, not a
            // single EventInfo.
            sStorage.Data = this.eventValidator.ValidateDelegates(type.FullName, serverEventInfo);

            // This runs last so the storage passed in already carries its Data.
            this.serverValidator.InitializeEvents(server, serverEventInfo, sStorage);

            return sStorage;            
        }

        /// <summary>
        /// client Validator to get the client storage
        /// </summary>
        /// <param name="client">the registered client</param>
        /// <param name="modeType">the client mode type</param>
        /// <param name="defaultClientKey">the default client key</param>
        /// <param name="useInvoke">whether to use invoke for all events or not</param>
        /// <param name="useCompression">whether to use compression or not</param>
        /// <param name="conversionType">the conversion type</param>
        /// <returns>The validated client storage</returns>
        internal ClientValidationStorage ValidateClient(Object client, ELRARIOModeType modeType, 
            string defaultClientKey,
            bool useInvoke, bool useCompression, ELRARIODataConversionType conversionType)
        {
            Type type = client.GetType();

            ClientValidationStorage cStorage = null;

            ELRARIOClient cpfclient = null;
            ELRARIOService cpfclientService = null;
            ELRARIOUrl cpfclientURL = null;
            ELRARIOClientEncryptKey elrarioClientClientKey = null;
            ELRARIOClientUsername elrarioClientUsername = null;
            ELRARIOClientPassword elrarioClientPassword = null;
            
            string serviceName = String.Empty;
            string url = String.Empty;
            string encryptKey = String.Empty;
            string username = String.Empty;
            string password = String.Empty;

            ClientEventInfo clientEventInfo = null;
            
            cpfclient = clientValidator.ReflectAndValidate(type);

            // Ten out arguments, matched by position: five attributes (service, URL, encrypt key,
            // username, password), then their five values in the same order.
            fieldsAndPropsValidator.ReflectFieldsAndProperties(client, type, out cpfclientService, out cpfclientURL, 
                out elrarioClientClientKey, out elrarioClientUsername, out elrarioClientPassword,
                out serviceName, out url, out encryptKey, out username, out password);
            eventValidator.ReflectEvents(type, modeType, out clientEventInfo);

            // The username and password start from shared defaults and are replaced only in
            // authentication modes.
            string clientUsername = DefaultsAndConstants.defaultUsername;
            string clientPassword = DefaultsAndConstants.defaultPassword;
            // Authentication and encryption are decided separately. SecureAuthentication runs both
            // blocks, Secure runs only the key block, NonSecureAuthentication runs only this one,
            // and any other mode keeps all three defaults.
            if (modeType == ELRARIOModeType.NonSecureAuthentication || modeType == ELRARIOModeType.SecureAuthentication)
            {
                clientUsername = fieldsAndPropsValidator.ValidateUsername(type.FullName, cpfclient, elrarioClientUsername, username, modeType);
                clientPassword = fieldsAndPropsValidator.ValidatePassword(type.FullName, cpfclient, elrarioClientPassword, password, modeType);
            }
            // This mirrors the server path: the default key stays unless the mode is secure.
            string clientEncryptKey = defaultClientKey;
            if (modeType == ELRARIOModeType.Secure || modeType == ELRARIOModeType.SecureAuthentication)
            {
                clientEncryptKey =
                    fieldsAndPropsValidator.ValidateEncryptKey(type.FullName, cpfclient, elrarioClientClientKey, encryptKey, modeType);
            }

            // The service name and URL are still validated here, left to right, after the
            // credential and key checks above.
            cStorage = new ClientValidationStorage(useInvoke, useCompression, conversionType,
                fieldsAndPropsValidator.ValidateServiceName(type.FullName, cpfclient, cpfclientService, serviceName),
                fieldsAndPropsValidator.ValidateURL(type.FullName, cpfclient, cpfclientURL, url),
                clientUsername, clientPassword, clientEncryptKey, dataManager);

            // As for servers, every reflected client event is validated together into Data.
            cStorage.Data = this.eventValidator.ValidateDelegates(type.FullName, clientEventInfo);

            // The client storage is complete before event initialization, matching the server
            // order.
            this.clientValidator.InitializeEvents(client, clientEventInfo, cStorage);

            return cStorage;            
        }

    }
}
