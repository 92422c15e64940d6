/*
 * Checks a type before it is used as a consumer: it must be public and carry exactly one
 * ELRARIOConsumer attribute, which is then returned. Each failure is logged at Fatal through the
 * given logger and raised as ELRARIOValidateException.
 */
using ELRARIO.Attributes.SOA;
using ELRARIO.Exceptions;
using ELRARIO.Internal.Logging;
using System;
using System.Reflection;

namespace ELRARIO.Internal.Validation.SOA
{
    internal class ConsumerValidator
    {
        #region -Variables-

        private Logger logger;

        #endregion

        #region -Publics-

        #region --ReflectAndValidate---

        /// <summary>
        /// Returns the single ELRARIOConsumer attribute of a public type; logs at Fatal and throws
        /// ELRARIOValidateException otherwise.
        /// </summary>
        internal ELRARIOConsumer ReflectAndValidate(Type type)
        {
            ELRARIOConsumer storage = null;
            string message;

            // A top-level type must be public, and a nested type must itself be declared public.
            // Example: a private nested class fails here.
            if (!type.IsPublic && !type.IsNestedPublic)
            {
                message = "The class \"" + type.FullName + "\" must be declared as public";
                logger.Get().Fatal(message);
                throw new ELRARIOValidateException(message);
            }

            // This overload also searches base classes for attributes that can be inherited.
            Attribute[] attributes = Attribute.GetCustomAttributes(type);
           
            foreach (Attribute attribute in attributes)
            {
                if (attribute is ELRARIOConsumer)
                {
                    // More than one ELRARIOConsumer on a type is rejected instead of picking one.
                    if (storage != null)
                    {
                        message = "The class \"" + type.FullName + "\" have more then one definitions for \"ELRARIOConsumer\" attribute.";
                        logger.Get().Fatal(message);
                        throw new ELRARIOValidateException(message);
                    }

                    storage = attribute as ELRARIOConsumer;
           
                }
            }

            // Finding no match is also an error, so any return from this method is non-null.
            if (storage == null)
            {
                message = "The class \"" + type.FullName + "\" does not have the \"ELRARIOConsumer\" attribute.";
                logger.Get().Fatal(message);
                throw new ELRARIOValidateException(message);
            }
           
            return storage;
        }

        #endregion

        #endregion

        #region --Constructors--

        /// <summary>
        /// The logger must be set, since every failure path writes to it before throwing.
        /// </summary>
        internal ConsumerValidator(Logger log)
        {
            this.logger = log;
        }

        #endregion
    }
}
