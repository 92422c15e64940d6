/*
 * Checks by reflection that a provider class is public and carries exactly one ELRARIOProvider
 * attribute, and returns that attribute; it also wires provider events to a storage object. Each
 * failed check is logged as fatal and thrown as an ELRARIOValidateException.
 */
using ELRARIO.Attributes.SOA;
using ELRARIO.Exceptions;
using ELRARIO.Internal.Logging;
using ELRARIO.Internal.Reflection;
using ELRARIO.Internal.SOA;
using System;
using System.Reflection;

namespace ELRARIO.Internal.Validation.SOA
{
    internal class ProviderValidator
    {
        private Logger logger;
        
        internal ProviderValidator(Logger log) {
            this.logger = log;
        }
        
        internal ELRARIOProvider ReflectAndValidate(Type type)
        {
            ELRARIOProvider assignedProvider = null;
            // IsNestedPublic checks only the nested type itself, so a public class nested in a
            // non-public one passes.
            if (!type.IsPublic && !type.IsNestedPublic)
            {
                string exceptionMessage = "The class \"" + type.FullName + "\" must be declared as public";
                this.logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }
            // Attribute.GetCustomAttributes(Type) also searches base classes, so an inheritable
            // ELRARIOProvider on a base class counts toward the limit of one.
            Attribute[] atts = Attribute.GetCustomAttributes(type);
            foreach (Attribute att in atts)
            {
                if (att is ELRARIOProvider)
                {
                    if (assignedProvider != null)
                    {
                        string exceptionMessage = "The class \"" + type.FullName + "\" have more then one definitions for \"ELRARIOProvider\" attribute.";
                        this.logger.Get().Fatal(exceptionMessage);
                        throw new ELRARIOValidateException(exceptionMessage);
                    }
                    assignedProvider = att as ELRARIOProvider;
                }
            }
            if (assignedProvider == null)
            {
                string exceptionMessage = "The class \"" + type.FullName + "\" does not have the \"ELRARIOProvider\" attribute.";
                this.logger.Get().Fatal(exceptionMessage);
                throw new ELRARIOValidateException(exceptionMessage);
            }
            return assignedProvider;
        }

        /// <summary>
        /// Subscribes the storage's public EventHandler method to the event by building a delegate
        /// of the event's own handler type; Delegate.CreateDelegate throws ArgumentException if
        /// that method's signature does not fit the type.
        /// </summary>
        internal void InitializeEvents(object provider, EventInfo eventInfo, ProviderValidationStorage storage)
        {
            Type type = eventInfo.EventHandlerType;
            MethodInfo invokeMethodInfo = typeof(ProviderValidationStorage).GetMethod("EventHandler", BindingFlags.Instance | BindingFlags.Public);
            Delegate invokeDelegate = Delegate.CreateDelegate(type, storage, invokeMethodInfo);
            eventInfo.GetAddMethod().Invoke(provider, new object[] { invokeDelegate });
        }
    }
}
