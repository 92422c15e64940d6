using QuaneRia.OTS;
using System;
using ELRARIO.Internal.Binding;

namespace ELRARIO.Attributes.CSSA
{
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
    public class ELRARIOClientMessageEvent : Attribute
    {
    }
}
