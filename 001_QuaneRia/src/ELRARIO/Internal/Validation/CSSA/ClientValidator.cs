/*
 * Validates a client type's visibility and its ELRARIOClient attribute, then wires the client's
 * send events to a ClientValidationStorage instance through reflection. The message event gets a
 * delegate bound straight to the storage's SendMessageEventHandler. The request event gets a
 * generated method that forwards to SendRequestEventHandler. Both handlers are added through the
 * events' add accessors, so the client's event delegate types need not be known when this code is
 * compiled.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using ELRARIO.Attributes.CSSA;
using ELRARIO.Exceptions;
using ELRARIO.Internal.Logging;

namespace ELRARIO.Internal.Validation.CSSA
{
    /// <summary>
    /// Checks that a client class is public and carries exactly one ELRARIOClient attribute. It
    /// also subscribes the framework's storage handlers to the client's send events.
    /// </summary>
    internal class ClientValidator
    {
        Logger logger;

        internal ClientValidator(Logger log)
        {
            logger = log;
        }

        #region Reflection

        /// <summary>
        /// Returns the single ELRARIOClient attribute found on the type. A non-public type, a
        /// missing attribute or a second attribute throws ELRARIOValidateException.
        /// </summary>
        internal ELRARIOClient ReflectAndValidate(Type type)
        {
            ELRARIOClient clientAttribute = null;

            // Validate if it's implemented as public
            if(!type.IsPublic && !type.IsNestedPublic)
            {
                string message = "The class \"" + type.FullName + "\" must be declared as public";
				
				logger.Get().Fatal(message);
				throw new ELRARIOValidateException(message);
            }

            // Get attributes
            Attribute[] attributes = Attribute.GetCustomAttributes(type);
            foreach (Attribute attribute in attributes)
            {
                if(attribute is ELRARIOClient)
                {
                    if (clientAttribute != null)
                    {
                        string message = "The class \"" + type.FullName + "\" have more then one definitions for \"ELRARIOClient\" attribute.";
				
				        logger.Get().Fatal(message);
				        throw new ELRARIOValidateException(message);
                    }

                    clientAttribute = (attribute as ELRARIOClient);
                }
            }

            // Validate
            if (clientAttribute == null)
            {
                string message = "The class \"" + type.FullName + "\" does not have the \"ELRARIOClient\" attribute.";
				
				logger.Get().Fatal(message);
				throw new ELRARIOValidateException(message);
            }

            return clientAttribute;
        }

        /// <summary>
        /// Subscribes storage to each send event present in eventsInfo; an event left null is
        /// skipped, so a client with neither send event gets no handlers.
        /// </summary>
        internal void InitializeEvents(object client, ClientEventInfo eventsInfo, ClientValidationStorage storage)
        {
            // Attach event handler for SendMessage event
            if (eventsInfo.ELRARIOSendMessage != null)
            {
                Type send = eventsInfo.ELRARIOSendMessageInfo.EventHandlerType;
                MethodInfo method = typeof(ClientValidationStorage).GetMethod("SendMessageEventHandler", BindingFlags.Public | BindingFlags.Instance);
                // The storage method's signature has to fit the event's delegate type, or
                // CreateDelegate throws.
                Delegate eventDelegate = System.Delegate.CreateDelegate(send, storage, method);
                MethodInfo addHandler = eventsInfo.ELRARIOSendMessageInfo.GetAddMethod();
                addHandler.Invoke(client, new Object[] { eventDelegate });
            }

            // Attach event handler for SendRequest event
            if (eventsInfo.ELRARIOSendRequest != null)
            {
                Delegate eventDelegate = GetRequestDelegate(eventsInfo.ELRARIOSendRequestInfo, storage);
                MethodInfo addHandler = eventsInfo.ELRARIOSendRequestInfo.GetAddMethod();
                addHandler.Invoke(client, new Object[] { eventDelegate });
            }
        }

        /// <summary>
        /// Builds a method whose first parameter is the storage object, followed by the parameters
        /// of the event delegate's Invoke, and which returns that delegate's return type. Binding
        /// it to storage in CreateDelegate fills that first parameter, so the event sees a handler
        /// with its own signature. Owning the method by storageType lets it call the storage type's
        /// members.
        /// </summary>
        private Delegate GetRequestDelegate(EventInfo info, ClientValidationStorage storage)
        {
            Type delegateType = info.EventHandlerType;
            Type storageType = storage.GetType();
            MethodInfo storageMethod = storageType.GetMethod("SendRequestEventHandler", BindingFlags.Public | BindingFlags.Instance);
            DynamicMethod handler = new DynamicMethod("SendRequestEventHandlerDynamic", this.GetDelegateReturnType(delegateType), this.GetDelegateParameterTypes(delegateType, storageType), storageType);
            ILGenerator generator = handler.GetILGenerator();

            generator.Emit(OpCodes.Ldarg_0); // "this" reference
            generator.Emit(OpCodes.Ldarg_1); // "request" parameter
            // Only the event's first argument is forwarded; any later ones are not passed on, and
            // the storage method's result is returned as is.
            generator.Emit(OpCodes.Call, storageMethod); // Call storage method
            generator.Emit(OpCodes.Ret);   // Return object from storage method

            return handler.CreateDelegate(delegateType, storage);
        }

        /// <summary>
        /// For a delegate like object(string), the result is { storageType, string }.
        /// </summary>
        private Type[] GetDelegateParameterTypes(Type eventType, Type storageType)
        {
            ParameterInfo[] p = eventType.GetMethod("Invoke").GetParameters();
            Type[] types = new Type[p.Length + 1];
            types[0] = storageType;

            for (int i = 0; i < p.Length; i++)
            {
                types[i + 1] = p[i].ParameterType;
            }

            return types;
        }

        /// <summary>
        /// Read from Invoke, which every delegate type declares.
        /// </summary>
        private Type GetDelegateReturnType(Type eventType)
        {
            return eventType.GetMethod("Invoke").ReturnType;
        }
        #endregion
    }
}
