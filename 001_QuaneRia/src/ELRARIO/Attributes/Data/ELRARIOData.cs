/*
 * Marker attribute with no members, usable once on a class or struct.
 */
using System;

namespace ELRARIO.Attributes.Data
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
    public class ELRARIOData : Attribute
    {
    }
}
