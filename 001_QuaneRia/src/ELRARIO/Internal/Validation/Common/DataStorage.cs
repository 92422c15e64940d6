/*
 * Describes one data type for conversion. It holds the type, a factory delegate from
 * ReflectionHelper and a dictionary of PropertyStorage entries by name, which is filled from
 * outside.
 */
using System;
using System.Collections.Generic;
using ELRARIO.Internal.Reflection;

namespace ELRARIO.Internal.Validation.Common
{
  internal class DataStorage
  {
    internal DataStorage(Type type)
    {
      this.type = type;
      // The handler is built once for each DataStorage and reused by every CreateInstance call.
      this.createHandler = ReflectionHelper.CreateInstantiateObjectHandler(type);
    }

    internal Type Type { get { return this.type; } }
    internal Dictionary<string, PropertyStorage> Properties { get { return this.properties; } }
    internal object CreateInstance()
    {
      return this.createHandler();
    }

    private Type type;
    private ReflectionHelper.InstantiateObjectHandler createHandler;
    private Dictionary<string, PropertyStorage> properties = new Dictionary<string, PropertyStorage>();
  }
}
