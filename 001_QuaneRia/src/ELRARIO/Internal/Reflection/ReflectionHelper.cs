using System;
using System.Reflection;

namespace ELRARIO.Internal.Reflection
{
    /// <summary>
    /// Delegates that read, write and create the user's data objects, made once per member and
    /// type; values come and go boxed, and non-public members and constructors are reached too.
    /// </summary>
    internal static class ReflectionHelper
    {
        internal delegate object GetHandler(object source);
        internal delegate void SetHandler(object source, object value);
        internal delegate object InstantiateObjectHandler();

        internal static GetHandler CreateGetHandler(Type type, PropertyInfo propertyInfo)
        {
            return delegate(object source) { return propertyInfo.GetValue(source, null); };
        }

        internal static GetHandler CreateGetHandler(Type type, FieldInfo fieldInfo)
        {
            return delegate(object source) { return fieldInfo.GetValue(source); };
        }

        internal static SetHandler CreateSetHandler(Type type, PropertyInfo propertyInfo)
        {
            return delegate(object source, object value) { propertyInfo.SetValue(source, value, null); };
        }

        internal static SetHandler CreateSetHandler(Type type, FieldInfo fieldInfo)
        {
            return delegate(object source, object value) { fieldInfo.SetValue(source, value); };
        }

        internal static InstantiateObjectHandler CreateInstantiateObjectHandler(Type type)
        {
            return delegate() { return Activator.CreateInstance(type, true); };
        }
    }
}
