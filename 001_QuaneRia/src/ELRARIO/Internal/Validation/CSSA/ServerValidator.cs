/*
 * Uses reflection to check that a server class qualifies and returns its ELRARIOServer attribute,
 * and it subscribes a validation storage's handlers to the server's send events. Validation
 * failures are logged as fatal and thrown as ELRARIOValidateException. The send-message event is
 * bound directly to the storage's SendMessageEventHandler. The send-request event goes through a
 * dynamic method that receives the storage as its first argument and forwards the two event
 * arguments to SendRequestEventHandler.
 */
using System;

using ELRARIO.Exceptions;
using ELRARIO.Attributes.CSSA;
using System.Reflection.Emit;
using ELRARIO.Internal.Logging;
using System.Reflection;

namespace ELRARIO.Internal.Validation.CSSA
{
    /// <summary>
    /// Checks that a server class is public and carries exactly one ELRARIOServer attribute, and wires
    /// its send events to a storage.
    /// </summary>
    internal class ServerValidator
    {
        private Logger logger;

        internal ServerValidator(Logger log)
        {
            logger = log;
        }

        /// <summary>
        /// Logs at fatal level and throws ELRARIOValidateException on a non-public type, a repeated
        /// attribute or a missing one.
        /// </summary>
        internal ELRARIOServer ReflectAndValidate(Type type)
        {
            ELRARIOServer elrarioServer = null;

            // IsPublic is false for any nested type, so nested types are checked with
            // IsNestedPublic instead. That flag only looks at the type's own modifier, not at the
            // enclosing type.
            if (!type.IsPublic && !type.IsNestedPublic)
            {
                string message = "The class \"" + type.FullName + "\" must be declared as public";
                logger.Get().Fatal(message);
                throw new ELRARIOValidateException(message);
            }

            // This overload searches inherited attributes as well, so an ELRARIOServer on a base
            // class also counts toward the single allowed one.
            Attribute[] attributes = Attribute.GetCustomAttributes(type);
            foreach (Attribute attribute in attributes)
            {
                if (attribute is ELRARIOServer)
                {
                    // A second ELRARIOServer attribute on the same type is rejected rather than one of
                    // them being picked.
                    if (elrarioServer != null)
                    {
                        string message = "The class \"" + type.FullName + "\" have more then one definitions for \"ELRARIOServer\" attribute.";
                        logger.Get().Fatal(message);
                        throw new ELRARIOValidateException(message);
                    }

                    elrarioServer = attribute as ELRARIOServer;
                }
            }
            // Reached when no ELRARIOServer attribute was found, own or inherited.
            if (elrarioServer == null)
            {
                string message = "The class \"" + type.FullName + "\" does not have the \"ELRARIOServer\" attribute.";
                logger.Get().Fatal(message);
                throw new ELRARIOValidateException(message);
            }

            return elrarioServer;
        }

        internal void InitializeEvents(Object server, ServerEventInfo eventsInfo, ServerValidationStorage storage)
        {
            // The event is bound only when ServerEventInfo has recorded one; its EventInfo
            // supplies the delegate type.
            if (eventsInfo.ELRARIOSendMessage != null)
            {
                Type delegateType = eventsInfo.ELRARIOSendMessageInfo.EventHandlerType;
                MethodInfo method = typeof(ServerValidationStorage).GetMethod("SendMessageEventHandler", BindingFlags.Instance | BindingFlags.Public);
                // The storage becomes the delegate target; this throws if
                // SendMessageEventHandler's signature does not match the event's delegate type.
                Delegate newDelegate = Delegate.CreateDelegate(delegateType, storage, method);

                MethodInfo addEventMethod = eventsInfo.ELRARIOSendMessageInfo.GetAddMethod();
                // Calling the add accessor by reflection is the same as server.Event +=
                // newDelegate.
                addEventMethod.Invoke(server, new object[] { newDelegate });
            }

            if (eventsInfo.ELRARIOSendRequest != null)
            {
                Delegate newDelegate = GetRequestDelegate(eventsInfo.ELRARIOSendRequestInfo, storage);

                MethodInfo addEventMethod = eventsInfo.ELRARIOSendRequestInfo.GetAddMethod();
                addEventMethod.Invoke(server, new object[] { newDelegate });
            }

        }

        /// <summary>
        /// Builds a handler whose first parameter is the storage type, followed by the event's
        /// parameters. Binding it to storage in CreateDelegate closes over that first parameter,
        /// leaving exactly the event's signature. For example, an event of type (object, T) gives a
        /// dynamic method (storage type, object, T).
        /// </summary>
        private Delegate GetRequestDelegate(EventInfo info, ServerValidationStorage storage)
        {
            Type delegateType = info.EventHandlerType;
            Type storageType = storage.GetType();

            // Looked up on the storage's runtime type, which is also the type used for the dynamic
            // method's first parameter and its owner.
            MethodInfo targetMethod = storageType.GetMethod("SendRequestEventHandler", BindingFlags.Instance | BindingFlags.Public);

            DynamicMethod dynamicMethod =
                new DynamicMethod("SendRequestEventHandlerDynamic",
                GetDelegateReturnType(delegateType),
                GetDelegateParameterTypes(delegateType, storageType),
                storageType);

            ILGenerator il = dynamicMethod.GetILGenerator();
            // The IL loads the storage and exactly two event arguments, so it expects the event
            // delegate to have two parameters.
            il.Emit(OpCodes.Ldarg_0); // storage
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldarg_2);
            // A plain call rather than callvirt, so the method found above is invoked without
            // virtual dispatch.
            il.Emit(OpCodes.Call, targetMethod); // SendRequestEventHandler
            il.Emit(OpCodes.Ret);

            return dynamicMethod.CreateDelegate(delegateType, storage);
        }

        private Type[] GetDelegateParameterTypes(Type eventType, Type storageType)
        {
            // A delegate type's signature is read from the parameters of its Invoke method.
            ParameterInfo[] paramInfo = eventType.GetMethod("Invoke").GetParameters();

            // One extra slot at index 0 for the storage; an event with two parameters gives an
            // array of three types.
            Type[] paramTypes = new Type[paramInfo.Length + 1];
            paramTypes[0] = storageType;
            for (int i = 0; i < paramInfo.Length; i++)
            {
                paramTypes[i + 1] = paramInfo[i].ParameterType;
            }
            return paramTypes;
        }

        private Type GetDelegateReturnType(Type eventType)
        {
            return eventType.GetMethod("Invoke").ReturnType;
        }
    }
}
