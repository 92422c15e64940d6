/*
 * Checks, through reflection, that a class exposed to the messaging layer declares the right
 * events and that their handlers have usable signatures. A ReflectEvents overload runs first. It
 * scans the type's public events for marker attributes and records one event per role, either in
 * out values or in a ServerEventInfo or ClientEventInfo. ValidateDelegates (or ValidateDelegate
 * and ValidateNewConsumerDelegate) then takes those recorded events, reads each one's Invoke
 * method through ValidateIsDelegate and checks its return type and parameters. Data-carrying
 * arguments and returns are turned into DataStorage layouts by ValidateParameter and
 * CheckSupportedTypes. The only state shared between calls is the logger.
 */
using System;
using ELRARIO.Internal.Logging;
using System.Reflection;
using ELRARIO.Attributes.SOA;
using ELRARIO.Attributes.CSSA;
using ELRARIO.Attributes.Data;
using ELRARIO.Exceptions;
using ELRARIO.Attributes;
using ELRARIO.Internal.Validation.CSSA;

namespace ELRARIO.Internal.Validation.Common
{
    /// <summary>
    /// Validates, through reflection, the events a class offers to the messaging layer and the data
    /// types those events carry. Every failure is logged as fatal through the supplied logger and
    /// then thrown as ELRARIOValidateException, so any violation stops setup.
    /// </summary>
    internal class EventValidator
    {
        /// <summary>
        /// The only state the validator holds. Every failure path calls logger.Get().Fatal before
        /// throwing, so this must be non-null whenever a check can fail. Otherwise the failure
        /// surfaces as a null dereference instead of the validation exception.
        /// </summary>
        Logger logger = null;

        internal EventValidator(Logger log)
        {
            this.logger = log;
        }

        /// <summary>
        /// Finds the single ELRARIOEvent-tagged event of a class. The method fails when there is none
        /// or more than one.
        /// </summary>
        internal void ReflectEvents(Type type, out ELRARIOEvent elrarioEvent, out EventInfo info)
        {
            // Both out values are cleared first so they are assigned on every path. The duplicate
            // test below also relies on elrarioEvent starting null: it detects a second tagged
            // event by finding the slot already filled.
            elrarioEvent = null;
            info = null;

            // GetEvents without binding flags returns public events only. An event tagged
            // ELRARIOEvent but declared non-public is never seen, and the method then fails as if
            // no event had the attribute.
            EventInfo[] eventsInfo = type.GetEvents();
            foreach (EventInfo eventInfo in eventsInfo)
            {
                Attribute[] atributes = Attribute.GetCustomAttributes(eventInfo);
                foreach (Attribute atribute in atributes)
                {
                    if (atribute is ELRARIOEvent)
                    {
                        // The check fires on the second ELRARIOEvent met anywhere in the scan.
                        // With events A and B both tagged, A is recorded and B throws, so at most
                        // one event can ever be returned.
                        if (elrarioEvent != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        elrarioEvent = atribute as ELRARIOEvent;
                        info = eventInfo;
                    }
                }
            }

            if (elrarioEvent == null)
            {
                string exceptionMessage = "The class \"" + type.FullName + "\" have no \"ELRARIOEvent\" attribute defined.";
                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }
        }

        /// <summary>
        /// Like the single-event overload, but also picks up an optional ELRARIONewConsumerEvent event.
        /// When that event is absent, both of its out values stay null.
        /// </summary>
        internal void ReflectEvents(Type type, out ELRARIOEvent elrarioEvent, out EventInfo info, out ELRARIONewConsumerEvent elrarioNewConsumer, out EventInfo infoNewConsumer)
        {
            // All four outs start null. The new consumer pair stays null when no event carries
            // ELRARIONewConsumerEvent, which ValidateNewConsumerDelegate accepts by returning
            // null.
            elrarioEvent = null;
            info = null;
            elrarioNewConsumer = null;
            infoNewConsumer = null;

            EventInfo[] eventsInfo = type.GetEvents();
            foreach (EventInfo eventInfo in eventsInfo)
            {
                Attribute[] atributes = Attribute.GetCustomAttributes(eventInfo);
                foreach (Attribute atribute in atributes)
                {
                    if (atribute is ELRARIOEvent)
                    {
                        if (elrarioEvent != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        elrarioEvent = atribute as ELRARIOEvent;
                        info = eventInfo;
                    }
                    // This is not an else-if, so a single event may carry both ELRARIOEvent and
                    // ELRARIONewConsumerEvent and be recorded for both.
                    if (atribute is ELRARIONewConsumerEvent)
                    {
                        // Same one-per-class rule as for ELRARIOEvent, applied separately, so one
                        // ELRARIOEvent plus one ELRARIONewConsumerEvent is valid.
                        if (elrarioNewConsumer != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIONewConsumerEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        elrarioNewConsumer = atribute as ELRARIONewConsumerEvent;
                        infoNewConsumer = eventInfo;
                    }
                }
            }

            // Only ELRARIOEvent is mandatory here. A missing new consumer event is allowed.
            if (elrarioEvent == null)
            {
                string exceptionMessage = "The class \"" + type.FullName + "\" have no \"ELRARIOEvent\" attribute defined.";
                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }
        }

        /// <summary>
        /// Server overload. It fills a ServerEventInfo with up to eight roles, then enforces the
        /// rules: connected and disconnected are mandatory, and at least one inbound role (message
        /// or request) is needed. It also requires one outbound role (send message or send
        /// request); authentication is mandatory only in the two authentication modes, and metadata
        /// is optional. The else-if chain classifies one attribute at a time. Because the inner
        /// loop visits every attribute of an event, an event tagged with two different roles still
        /// fills both slots.
        /// </summary>
        internal void ReflectEvents(Type type, ELRARIOModeType modeType, out ServerEventInfo eventsInfo)
        {
            // A new object per call. The duplicate checks treat a non-null slot as already taken,
            // so reusing an earlier result would make valid classes fail.
            eventsInfo = new ServerEventInfo();

            EventInfo[] members = type.GetEvents();
            foreach (EventInfo member in members)
            {
                Attribute[] atributes = Attribute.GetCustomAttributes(member);
                foreach (Attribute atribute in atributes)
                {
                    // Each branch keeps both the attribute and the EventInfo. ValidateDelegates
                    // later tests the attribute slot for presence but validates the EventInfo
                    // slot.
                    if (atribute is ELRARIOServerClientConnectedEvent)
                    {
                        if (eventsInfo.ELRARIOConnected != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOServerClientConnectedEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        eventsInfo.ELRARIOConnected = atribute as ELRARIOServerClientConnectedEvent;
                        eventsInfo.ELRARIOConnectedInfo = member;
                    }
                    else if (atribute is ELRARIOServerClientDisconnectedEvent)
                    {
                        if (eventsInfo.ELRARIODisconnected != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOServerClientDisconnectedEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        eventsInfo.ELRARIODisconnected = atribute as ELRARIOServerClientDisconnectedEvent;
                        eventsInfo.ELRARIODisconnectedInfo = member;
                    }
                    else if (atribute is ELRARIOServerMessageEvent)
                    {
                        if (eventsInfo.ELRARIOMessage != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOServerMessageEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        eventsInfo.ELRARIOMessage = atribute as ELRARIOServerMessageEvent;
                        eventsInfo.ELRARIOMessageInfo = member;
                    }
                    else if (atribute is ELRARIOServerRequestEvent)
                    {
                        if (eventsInfo.ELRARIORequest != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOServerRequestEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        eventsInfo.ELRARIORequest = atribute as ELRARIOServerRequestEvent;
                        eventsInfo.ELRARIORequestInfo = member;
                    }
                    else if (atribute is ELRARIOServerSendMessageEvent)
                    {
                        if (eventsInfo.ELRARIOSendMessage != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOServerSendMessageEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        eventsInfo.ELRARIOSendMessage = atribute as ELRARIOServerSendMessageEvent;
                        eventsInfo.ELRARIOSendMessageInfo = member;
                    }
                    else if (atribute is ELRARIOServerSendRequestEvent)
                    {
                        if (eventsInfo.ELRARIOSendRequest != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOServerSendRequestEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        eventsInfo.ELRARIOSendRequest = atribute as ELRARIOServerSendRequestEvent;
                        eventsInfo.ELRARIOSendRequestInfo = member;
                    }
                    else if (atribute is ELRARIOServerAuthenticateEvent)
                    {
                        if (eventsInfo.ELRARIOAuthentication != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOServerAuthenticateEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }

                        eventsInfo.ELRARIOAuthentication = atribute as ELRARIOServerAuthenticateEvent;
                        eventsInfo.ELRARIOAuthenticationInfo = member;
                    }
                    else if (atribute is ELRARIOServerMetaDataEvent)
                    {
                        if (eventsInfo.ELRARIOMetaData != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOServerMetaDataEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }

                        eventsInfo.ELRARIOMetaData = atribute as ELRARIOServerMetaDataEvent;
                        eventsInfo.ELRARIOMetaDataInfo = member;
                    }
                }
            }

            // The connection lifecycle events are required in every mode, unlike authentication
            // below.
            if (eventsInfo.ELRARIOConnected == null)
            {
                string exceptionMessage = "The class \"" + type.FullName + "\" have no \"ELRARIOServerClientConnectedEvent\" attribute defined.";
                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            if (eventsInfo.ELRARIODisconnected == null)
            {
                string exceptionMessage = "The class \"" + type.FullName + "\" have no \"ELRARIOServerClientDisconnectedEvent\" attribute defined.";
                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            // Either inbound role is enough. A class with only a request event and no message
            // event passes this check.
            if (eventsInfo.ELRARIOMessage == null && eventsInfo.ELRARIORequest == null)
            {
                string exceptionMessage = "The class \"" + type.FullName + "\" have nighter \"ELRARIOServerMessageEvent\" nor \"ELRARIOServerRequestEvent\" attribute defined.";
                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            if (eventsInfo.ELRARIOSendMessage == null && eventsInfo.ELRARIOSendRequestInfo == null)
            {
                string exceptionMessage = "The class \"" + type.FullName + "\" have nighter  \"ELRARIOServerSendMessageEvent\" nor \"ELRARIOServerSendRequestEvent\" attribute defined.";
                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            // When authentication is absent, only NonSecureAuthentication and SecureAuthentication
            // fail. In any other mode the slot stays null and ValidateDelegates skips the
            // authentication handler.
            if (eventsInfo.ELRARIOAuthentication == null)
            {
                if (modeType == ELRARIOModeType.NonSecureAuthentication ||
                    modeType == ELRARIOModeType.SecureAuthentication)
                {
                    string exceptionMessage = "The class \"" + type.FullName + "\" have no \"ELRARIOServerAuthenticateEvent\" attribute defined.";
                    logger.Get().Fatal(exceptionMessage);
                    throw new ELRARIOValidateException(exceptionMessage);
                }
            }
        }

        /// <summary>
        /// Client overload. It has the same structure and rules as the server one but uses the
        /// client attribute set and has no metadata role. Connection established and connection
        /// lost are mandatory, one inbound and one outbound role are needed, and authentication is
        /// mandatory only in the two authentication modes.
        /// </summary>
        internal void ReflectEvents(Type type, ELRARIOModeType modeType, out ClientEventInfo eventsInfo)
        {
            // Starts from an empty ClientEventInfo for the same reason as the server overload: a
            // filled slot means a duplicate.
            eventsInfo = new ClientEventInfo();

            EventInfo[] eventsInfoAll = type.GetEvents();
            foreach (EventInfo member in eventsInfoAll)
            {
                Attribute[] atributes = Attribute.GetCustomAttributes(member);
                foreach (Attribute atribute in atributes)
                {
                    if (atribute is ELRARIOClientConnectionEstablishedEvent)
                    {
                        if (eventsInfo.ELRARIOConnected != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOClientConnectionEstablishedEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        eventsInfo.ELRARIOConnected = atribute as ELRARIOClientConnectionEstablishedEvent;
                        eventsInfo.ELRARIOConnectedInfo = member;
                    }
                    else if (atribute is ELRARIOClientConnectionLostEvent)
                    {
                        if (eventsInfo.ELRARIODisconnected != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOClientConnectionLostEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        eventsInfo.ELRARIODisconnected = atribute as ELRARIOClientConnectionLostEvent;
                        eventsInfo.ELRARIODisconnectedInfo = member;
                    }
                    else if (atribute is ELRARIOClientMessageEvent)
                    {
                        if (eventsInfo.ELRARIOMessage != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOClientMessageEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        eventsInfo.ELRARIOMessage = atribute as ELRARIOClientMessageEvent;
                        eventsInfo.ELRARIOMessageInfo = member;
                    }
                    else if (atribute is ELRARIOClientRequestEvent)
                    {
                        if (eventsInfo.ELRARIORequest != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOClientRequestEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        eventsInfo.ELRARIORequest = atribute as ELRARIOClientRequestEvent;
                        eventsInfo.ELRARIORequestInfo = member;
                    }
                    else if (atribute is ELRARIOClientSendMessageEvent)
                    {
                        if (eventsInfo.ELRARIOSendMessage != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOClientSendMessageEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        eventsInfo.ELRARIOSendMessage = atribute as ELRARIOClientSendMessageEvent;
                        eventsInfo.ELRARIOSendMessageInfo = member;
                    }
                    else if (atribute is ELRARIOClientSendRequestEvent)
                    {
                        if (eventsInfo.ELRARIOSendRequest != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOClientSendRequestEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        eventsInfo.ELRARIOSendRequest = atribute as ELRARIOClientSendRequestEvent;
                        eventsInfo.ELRARIOSendRequestInfo = member;
                    }
                    else if (atribute is ELRARIOClientAuthenticatedEvent)
                    {
                        if (eventsInfo.ELRARIOAuthentication != null)
                        {
                            string exceptionMessage = "The class \"" + type.FullName + "\" have more then one \"ELRARIOClientAuthenticatedEvent\" attribute.";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        eventsInfo.ELRARIOAuthentication = atribute as ELRARIOClientAuthenticatedEvent;
                        eventsInfo.ELRARIOAuthenticationInfo = member;
                    }
                }
            }

            // Both lifecycle events must be present whatever the mode.
            if (eventsInfo.ELRARIOConnected == null)
            {
                string exceptionMessage = "The class \"" + type.FullName + "\" have no \"ELRARIOClientConnectionEstablished\" attribute defined.";
                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            if (eventsInfo.ELRARIODisconnected == null)
            {
                string exceptionMessage = "The class \"" + type.FullName + "\" have no \"ELRARIOClientConnectionLost\" attribute defined.";
                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            if (eventsInfo.ELRARIOMessage == null && eventsInfo.ELRARIORequest == null)
            {
                string exceptionMessage = "The class \"" + type.FullName + "\" have nighter \"ELRARIOClientMessageEvent\" nor \"ELRARIOClientRequestEvent\" attribute defined.";
                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            if (eventsInfo.ELRARIOSendMessage == null && eventsInfo.ELRARIOSendRequestInfo == null)
            {
                string exceptionMessage = "The class \"" + type.FullName + "\" have nighter \"ELRARIOClientSendMessageEvent\" nor \"ELRARIOClientSendRequestEvent\" attribute defined.";
                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            // A missing authenticated event is tolerated outside the two authentication modes.
            if (eventsInfo.ELRARIOAuthentication == null)
            {
                if (modeType == ELRARIOModeType.NonSecureAuthentication ||
                   modeType == ELRARIOModeType.SecureAuthentication)
                {
                    string exceptionMessage = "The class \"" + type.FullName + "\" have no \"ELRARIOClientAuthenticatedEvent\" attribute defined.";
                    logger.Get().Fatal(exceptionMessage);
                    throw new ELRARIOValidateException(exceptionMessage);
                }
            }
        }

        /// <summary>
        /// Second step for a server class, run on the ServerEventInfo produced by the server
        /// ReflectEvents overload. Connected and Disconnected are validated unconditionally because
        /// that overload guarantees them. Every other role is validated only when its attribute
        /// slot is set, so absent roles leave null entries in the result. All server data handlers
        /// pass hasClientID true, so each one takes a leading string.
        /// </summary>
        internal ServerDelegatesInfo ValidateDelegates(string fullName, ServerEventInfo eventsInfo)
        {
            ServerDelegatesInfo delInfo = new ServerDelegatesInfo();

            // Here hasParameter is false and hasClientID is true, so neededParameters is 1. The
            // handler must look like void(string): one string, no data, no return value.
            delInfo.Connected = ValidateDelegate(fullName, eventsInfo.ELRARIOConnectedInfo, false, false, true);
            delInfo.Disconnected = ValidateDelegate(fullName, eventsInfo.ELRARIODisconnectedInfo, false, false, true);
            if (eventsInfo.ELRARIOMessage != null)
            {
                // Message handler shape: void(string, Data), where Data must pass
                // ValidateParameter.
                delInfo.Message = ValidateDelegate(fullName, eventsInfo.ELRARIOMessageInfo, true, false, true);
            }
            if (eventsInfo.ELRARIORequest != null)
            {
                // Request handler shape: Data2(string, Data1). Both the argument type and the
                // return type are validated as data types and stored in the DelegateStorage.
                delInfo.Request = ValidateDelegate(fullName, eventsInfo.ELRARIORequestInfo, true, true, true);
            }
            if (eventsInfo.ELRARIOSendMessage != null)
            {
                delInfo.SendMessage = ValidateDelegate(fullName, eventsInfo.ELRARIOSendMessageInfo, true, false, true);
            }
            if (eventsInfo.ELRARIOSendRequest != null)
            {
                delInfo.SendRequest = ValidateDelegate(fullName, eventsInfo.ELRARIOSendRequestInfo, true, true, true);
            }
            if (eventsInfo.ELRARIOAuthentication != null)
            {
                // Authentication and metadata handlers have fixed non-data signatures, so they use
                // their own checkers instead of the general ValidateDelegate.
                delInfo.Authenticated = ValidateServerAuthenticationDelegate(fullName, eventsInfo.ELRARIOAuthenticationInfo);
            }
            if (eventsInfo.ELRARIOMetaData != null)
            {
                delInfo.MetaData = ValidateServerMetadataDelegate(fullName, eventsInfo.ELRARIOMetaDataInfo);
            }

            return delInfo;
        }

        /// <summary>
        /// Client counterpart of the server ValidateDelegates. It uses the four-argument
        /// ValidateDelegate, so hasClientID is false and no handler takes a string. Connected is
        /// void(), Message is void(Data), and Request is Data2(Data1).
        /// </summary>
        internal ClientDelegatesInfo ValidateDelegates(string fullName, ClientEventInfo eventsInfo)
        {
            ClientDelegatesInfo delInfo = new ClientDelegatesInfo();

            // With no parameter and no client ID, neededParameters is 0, so any parameter at all
            // is rejected by the count check.
            delInfo.Connected = ValidateDelegate(fullName, eventsInfo.ELRARIOConnectedInfo, false, false);
            delInfo.Disconnected = ValidateDelegate(fullName, eventsInfo.ELRARIODisconnectedInfo, false, false);
            if (eventsInfo.ELRARIOMessage != null)
            {
                delInfo.Message = ValidateDelegate(fullName, eventsInfo.ELRARIOMessageInfo, true, false);
            }
            if (eventsInfo.ELRARIORequest != null)
            {
                delInfo.Request = ValidateDelegate(fullName, eventsInfo.ELRARIORequestInfo, true, true);
            }
            if (eventsInfo.ELRARIOSendMessage != null)
            {
                delInfo.SendMessage = ValidateDelegate(fullName, eventsInfo.ELRARIOSendMessageInfo, true, false);
            }
            if (eventsInfo.ELRARIOSendRequest != null)
            {
                delInfo.SendRequest = ValidateDelegate(fullName, eventsInfo.ELRARIOSendRequestInfo, true, true);
            }
            if (eventsInfo.ELRARIOAuthentication != null)
            {
                // The client authentication handler has its own fixed shape, checked by
                // ValidateClientAuthenticationDelegate.
                delInfo.Authenticated = ValidateClientAuthenticationDelegate(fullName, eventsInfo.ELRARIOAuthenticationInfo);
            }

            return delInfo;
        }
        
        /// <summary>
        /// Checks a handler that takes exactly one ELRARIOData argument, returns void and has no client
        /// ID.
        /// </summary>
        internal DelegateStorage ValidateDelegate(string fullName, EventInfo eventInfo)
        {
            // Maps to hasParameter true, hasReturnValue false and, through the four-argument
            // overload, hasClientID false.
            return ValidateDelegate(fullName, eventInfo, true, false);
        }

        /// <summary>
        /// The new consumer event is optional, so a null EventInfo yields a null storage instead of
        /// an error. When present, it is checked as void(string): no data, no return, one client ID
        /// string.
        /// </summary>
        internal DelegateStorage ValidateNewConsumerDelegate(string fullName, EventInfo eventInfo)
        {
            if (eventInfo != null)
            {
                return ValidateDelegate(fullName, eventInfo, false, false, true);
            }

            return null;
        }

        /// <summary>
        /// Client-side shorthand that fixes hasClientID to false.
        /// </summary>
        private DelegateStorage ValidateDelegate(string fullName, EventInfo eventInfo, bool hasParameter, bool hasReturnValue)
        {
            return ValidateDelegate(fullName, eventInfo, hasParameter, hasReturnValue, false);
        }
        
        /// <summary>
        /// Common signature check for data-carrying handlers. hasParameter requires exactly one
        /// ELRARIOData argument, hasReturnValue requires a non-void ELRARIOData return, and hasClientID
        /// requires exactly one string argument placed before the data argument.
        /// </summary>
        private DelegateStorage ValidateDelegate(string fullName, EventInfo eventInfo, bool hasParameter, bool hasReturnValue, bool hasClientID)
        {
            // ValidateIsDelegate returns the delegate type's Invoke method, whose return type and
            // parameters are the handler signature checked below.
            MethodInfo method = ValidateIsDelegate(fullName, eventInfo);

            DataStorage returnParam = null;
            DataStorage inParam = null;
            // A position of -1 means not yet seen. The duplicate checks in the loop and the final
            // order check rely on this sentinel.
            int stringParamPosition = -1;
            int inParamPosition = -1;

            // A non-void return is rejected whenever no return value is expected, even if the
            // return type would pass as a data type.
            if (!hasReturnValue && method.ReturnType != typeof(void))
            {
                string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" return type must be void.";

                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            // Request-style handlers must return a value. The return type is validated as a
            // ELRARIOData type in the same way as the input.
            if (hasReturnValue && method.ReturnType == typeof(void))
            {
                string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" must have return value.";

                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            // The return type is validated only for handlers that must return something. Its
            // DataStorage becomes the return layout of the result.
            if (hasReturnValue && method.ReturnType != typeof(void))
            {
                returnParam = ValidateParameter(method.ReturnType);
            }

            // neededParameters is 0, 1 or 2. For example, a server request (hasParameter true,
            // hasClientID true) needs 2, a client request needs 1, and a server connected handler
            // needs 1.
            int neededParameters = 0;
            if (hasParameter)
            {
                neededParameters++;
            }
            if (hasClientID)
            {
                neededParameters++;
            }

            ParameterInfo[] parameters = method.GetParameters();

            // The count is checked before the loop, so the loop can index exactly neededParameters
            // entries without going out of range.
            if (parameters.Length != neededParameters)
            {
                string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" must have " +
                                          neededParameters.ToString() + " parametar.";

                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            // Each parameter is classified by type. A string is always taken as the client ID and
            // never as data. Any other type is taken as the data argument, but only when data is
            // expected.
            for (int i = 0; i < neededParameters; i++)
            {
                if (parameters[i].ParameterType == typeof(string))
                {
                    if (hasClientID)
                    {
                        // A second string cannot be a client ID. With two slots that would mean
                        // (string, string), which leaves no data argument.
                        if (stringParamPosition >= 0)
                        {
                            string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" must have only one string parameter.";

                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                        stringParamPosition = parameters[i].Position;
                    }
                    else
                    {
                        // A string appears where no client ID is expected, for example a client
                        // message handler declared as void(string).
                        string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" has wrong parameters.";

                        logger.Get().Fatal(exceptionMessage);
                        throw new ELRARIOValidateException(exceptionMessage);
                    }

                }
                else if (hasParameter)
                {
                    // Only one non-string parameter may carry data. Its type must pass the ELRARIOData
                    // checks in ValidateParameter.
                    if (inParamPosition >= 0)
                    {
                        string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" must have only one parameter with ELRARIOData atribute.";

                        logger.Get().Fatal(exceptionMessage);
                        throw new ELRARIOValidateException(exceptionMessage);
                    }
                    inParam = ValidateParameter(parameters[i].ParameterType);
                    inParamPosition = parameters[i].Position;
                }
                else
                {
                    // A non-string appears where no data is expected. For example, a server
                    // connected handler declared as void(int) ends up here.
                    string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" has wrong parameters.";

                    logger.Get().Fatal(exceptionMessage);
                    throw new ELRARIOValidateException(exceptionMessage);
                }
            }

            // With both a client ID and data, the string must come first. For void(string id, Data
            // d), stringParamPosition 0 is below inParamPosition 1 and passes. The reversed order
            // gives 1 > 0 and fails.
            if (hasClientID)
            {
                if (hasParameter && stringParamPosition > inParamPosition)
                {
                    string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" string parameter must be befor the parameter with ELRARIODataAttribute.";

                    logger.Get().Fatal(exceptionMessage);
                    throw new ELRARIOValidateException(exceptionMessage);
                }
            }

            // inParam and returnParam stay null for handlers without data or without a return
            // value. The event name is stored with them.
            return new DelegateStorage(inParam, returnParam, eventInfo.Name);
        }

        /// <summary>
        /// Server authentication handler: it must return bool and take exactly three parameters,
        /// all of them string.
        /// </summary>
        private DelegateStorage ValidateServerAuthenticationDelegate(string fullName, EventInfo eventInfo)
        {
            MethodInfo method = ValidateIsDelegate(fullName, eventInfo);

            if (method.ReturnType != typeof(bool))
            {
                string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" return type must be bool.";

                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length != 3)
            {
                string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" must have 3 parametars.";

                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            // The positions are checked in order 0 to 2, and the message reports the first
            // position that is not a string.
            for (int i = 0; i < 3; i++)
            {
                if (parameters[i].ParameterType != typeof(string))
                {
                    string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" parameter at position \"" + i.ToString() +
                                          "\" must be string.";

                    logger.Get().Fatal(exceptionMessage);
                    throw new ELRARIOValidateException(exceptionMessage);
                }
            }

            // Storage without data layouts: this handler passes only strings or bools, which need
            // no ELRARIOData description.
            return new DelegateStorage(null, null, eventInfo.Name);
        }

        /// <summary>
        /// Client authentication handler: it must be void and take exactly (string, bool), in that
        /// order.
        /// </summary>
        private DelegateStorage ValidateClientAuthenticationDelegate(string fullName, EventInfo eventInfo)
        {
            MethodInfo method = ValidateIsDelegate(fullName, eventInfo);

            if (method.ReturnType != typeof(void))
            {
                string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" return type must be void.";

                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length != 2)
            {
                string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" must have 2 parametars.";

                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            if (parameters[0].ParameterType != typeof(string))
            {
                string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" parameter at position \"0\" " +
                                          "must be string.";

                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            if (parameters[1].ParameterType != typeof(bool))
            {
                string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" parameter at position \"1\" " +
                                          "must be bool.";

                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            // Like the server checker, it carries no data layouts because neither string nor bool
            // needs an ELRARIOData description.
            return new DelegateStorage(null, null, eventInfo.Name);
        }

        /// <summary>
        /// Server metadata handler: it must have the shape string(string). Its storage holds only
        /// the event name.
        /// </summary>
        private DelegateStorage ValidateServerMetadataDelegate(string fullName, EventInfo eventInfo)
        {
            MethodInfo method = ValidateIsDelegate(fullName, eventInfo);

            if (method.ReturnType != typeof(string))
            {
                string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" return type must be string.";

                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length != 1)
            {
                string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" must have 1 parametars.";

                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            if (parameters[0].ParameterType != typeof(string))
            {
                string exceptionMessage = "In class \"" + fullName +
                                          "\" the event \"" + eventInfo.Name + "\" parameter at position \"0\" " +
                                          "must be string.";

                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            return new DelegateStorage(null, null, eventInfo.Name);
        }

        /// <summary>
        /// Shared first step of every signature check. It confirms that the event's handler type is
        /// a delegate and returns its Invoke method. Delegate types declared in C# derive directly
        /// from MulticastDelegate, which is what the base type test compares against.
        /// </summary>
        private MethodInfo ValidateIsDelegate(string fullName, EventInfo eventInfo)
        {
            if (eventInfo.EventHandlerType.BaseType != typeof(MulticastDelegate))
            {
                string exceptionMessage = "Error occured while reflecting the event \"" + eventInfo.Name + "\" in class \"" + fullName + "\".";
                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            // Invoke is looked up by name. Its return type and parameter list are the only source
            // of the signature used by all the callers.
            MethodInfo method = eventInfo.EventHandlerType.GetMethod("Invoke");
            if (method == null)
            {
                string exceptionMessage = "Error occured while reflecting the event \"" + eventInfo.Name + "\" in class \"" + fullName + "\".";
                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            return method;
        }

        /// <summary>
        /// Checks that a type can be carried as event data. It must be public, must carry exactly
        /// one ELRARIOData attribute, and must expose at least one public property or field tagged
        /// ELRARIOProperty, each of a supported type.
        /// </summary>
        private DataStorage ValidateParameter(Type parameter)
        {
            ELRARIOData dataAttribute = null;
            
            // IsPublic covers top-level public types and IsNestedPublic covers nested types
            // declared public. Only the type's own modifier is tested here.
            if (!parameter.IsPublic && !parameter.IsNestedPublic)
            {
                string exceptionMessage = "The class \"" + parameter.FullName + "\" must be declared as public";
                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            #region Check for ElrarioData attribute

            // Every attribute on the type is scanned, so a second ELRARIOData is caught instead of
            // one of them being used silently.
            Attribute[] classAttributes = Attribute.GetCustomAttributes(parameter);
            foreach (Attribute classAttribute in classAttributes)
            {
                if (classAttribute is ELRARIOData)
                {
                    // A second ELRARIOData on the same type is rejected rather than one of them
                    // silently winning.
                    if (dataAttribute != null)
                    {
                        string exceptionMessage = "The class \"" + parameter.FullName + "\" have more then one definitions for \"ELRARIOData\" attribute.";
                        logger.Get().Fatal(exceptionMessage);
                        throw new ELRARIOValidateException(exceptionMessage);
                    }
                    dataAttribute = classAttribute as ELRARIOData;
                }
            }

            if (dataAttribute == null)
            {
                string exceptionMessage = "The class \"" + parameter.FullName + "\" does not have the \"ELRARIOData\" attribute.";
                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            #endregion

            // The layout is created before the members are collected, so properties and fields
            // both add into the same Properties collection, keyed by each PropertyStorage's Name.
            DataStorage result = new DataStorage(parameter);

            #region Properties

            // GetProperties and GetFields return public instance and static members only, so a
            // non-public member tagged ELRARIOProperty is never collected.
            PropertyInfo[] propertiesInfo = parameter.GetProperties();
            // Properties are collected before fields. A tagged property of an unsupported type
            // throws at once rather than being skipped.
            foreach (PropertyInfo info in propertiesInfo)
            {
                Attribute[] atributes = Attribute.GetCustomAttributes(info);
                foreach (Attribute atribute in atributes)
                {
                    if (atribute is ELRARIOProperty)
                    {
                        if (CheckSupportedTypes(info.PropertyType))
                        {
                            PropertyStorage prop = new PropertyStorage(parameter, atribute as ELRARIOProperty, info);
                            result.Properties.Add(prop.Name, prop);
                        }
                        else
                        {
                            string exceptionMessage = "The property \"" + info.Name + "\" in class \"" + parameter.FullName + "\" is not in the supported types";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }
                    }
                }
            }
            
            #endregion

            #region Fields
            
            // Fields follow the same rule as properties: tagged with ELRARIOProperty and of a type
            // CheckSupportedTypes accepts, or the whole data type is rejected.
            FieldInfo[] fieldsInfo = parameter.GetFields();
            foreach (FieldInfo info in fieldsInfo)
            {
                Attribute[] atributes = Attribute.GetCustomAttributes(info);
                foreach (Attribute atribute in atributes)
                {
                    if (atribute is ELRARIOProperty)
                    {
                        // Same type gate as for properties. For example, a tagged int? field
                        // passes, while a tagged List<int> field throws with the field's name.
                        if (CheckSupportedTypes(info.FieldType))
                        {
                            PropertyStorage prop = new PropertyStorage(parameter, atribute as ELRARIOProperty, info);
                            result.Properties.Add(prop.Name, prop);
                        }
                        else
                        {
                            string exceptionMessage = "The field \"" + info.Name + "\" in class \"" + parameter.FullName + "\" is not in the supported types";
                            logger.Get().Fatal(exceptionMessage);
                            throw new ELRARIOValidateException(exceptionMessage);
                        }

                    }
                }
            }

            // A data type with no tagged members would carry nothing, so it is rejected even when
            // it has the ELRARIOData attribute.
            if (result.Properties.Count == 0)
            {
                string exceptionMessage = "The class \"" + parameter.FullName + "\" does not have public fields or properties with the \"ELRARIOProperty\" attribute.";
                logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }

            #endregion

            return result;
        }

        /// <summary>
        /// Decides whether a tagged member's type can be carried. It accepts a fixed list of
        /// primitives, their nullable forms, DateTime, string and byte[], plus enums marked
        /// ELRARIOEnum. Anything else, such as decimal, other arrays or class types, returns false,
        /// and the caller then throws.
        /// </summary>
        private bool CheckSupportedTypes(Type type)
        {
            // The only array accepted is byte[]. string is accepted as a reference type without a
            // nullable variant, and the value types appear both plain and nullable.
            if (type == typeof(bool) ||
                type == typeof(byte) ||
                type == typeof(char) ||
                type == typeof(short) ||
                type == typeof(ushort) ||
                type == typeof(int) ||
                type == typeof(uint) ||
                type == typeof(long) ||
                type == typeof(ulong) ||
                type == typeof(float) ||
                type == typeof(double) ||
                type == typeof(DateTime) ||
                type == typeof(string) ||
                type == typeof(byte[]) ||
                type == typeof(sbyte) ||
                type == typeof(bool?) ||
                type == typeof(byte?) ||
                type == typeof(char?) ||
                type == typeof(short?) ||
                type == typeof(ushort?) ||
                type == typeof(int?) ||
                type == typeof(uint?) ||
                type == typeof(long?) ||
                type == typeof(ulong?) ||
                type == typeof(float?) ||
                type == typeof(double?) ||
                type == typeof(DateTime?) ||
                type == typeof(sbyte?))
            {
                return true;
            }

            // Enums are accepted only when tagged with ELRARIOEnum. An untagged enum throws here with
            // its own message instead of returning false. A nullable enum is not itself an enum
            // type, so it reaches the final false.
            if (type.IsEnum)
            {
                // Set once ELRARIOEnum is found among the enum's own attributes. The loop stops at
                // the first match.
                bool foundAttr = false;
                // Inherited attributes are not searched. The ELRARIOEnum attribute must be declared on
                // the enum itself.
                object[] attrs = type.GetCustomAttributes(false);
                foreach (object attr in attrs)
                {
                    if (attr is ELRARIOEnum)
                    {
                        foundAttr = true;
                        break;
                    }
                }

                // This throws here instead of returning false, so an untagged enum gets a message
                // naming the enum rather than the member.
                if (!foundAttr)
                {
                    string exceptionMessage = "The enum \"" + type.FullName + "\" does not have ELRARIOEnum attribute.";
                    logger.Get().Fatal(exceptionMessage);
                    throw new ELRARIOValidateException(exceptionMessage);
                }
                else
                {
                    return true;
                }
            }
            
            // Reached for every type that is neither in the list nor an enum, including nullable
            // enums. ValidateParameter then rejects the member with a "not in the supported types"
            // message.
            return false;
        }
    }
}
