/*
 * Marker attribute for events, allowed once per event and carrying no data.
 */
using System;

namespace ELRARIO.Attributes.CSSA
{
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
    public class ELRARIOClientAuthenticatedEvent : Attribute
    {

    }
}
