/*
 * Declares a marker attribute with no data, usable only on events, once per event.
 */
using QuaneRia.OTS;
using System;

namespace ELRARIO.Attributes.CSSA
{
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
    public class ELRARIOServerSendMessageEvent : Attribute
    {
    }
}
