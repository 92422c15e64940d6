/*
 * Immutable record of one event: its field name, used for the reflective lookup, plus the data
 * descriptions of its parameter and of its return value, which the storages pass to the data
 * converter.
 */
using System;

namespace ELRARIO.Internal.Validation.Common
{
    internal class DelegateStorage
    {
        private DataStorage returnValue;
        private DataStorage parameter;
        private string eventName = String.Empty;

        /// <summary>
        /// Note the argument order: parameter first, return value second.
        /// </summary>
        internal DelegateStorage(DataStorage param, DataStorage retValue, string name)
        {
            returnValue = retValue;
            parameter = param;
            eventName = name;
        }

        internal DataStorage Parameter
        {
            get
            {
                return parameter;
            }
        }

        internal DataStorage ReturnValue
        {
            get
            {
                return returnValue;
            }
        }

        internal string EventName
        {
            get
            {
                return eventName;
            }
        }
    }
}
