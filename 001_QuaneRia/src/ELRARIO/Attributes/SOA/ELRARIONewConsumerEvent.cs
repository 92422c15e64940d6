using QuaneRia.OTS;
using System;
using ELRARIO.Internal.Binding;

namespace ELRARIO.Attributes.SOA
{
    public class ELRARIONewConsumerEvent : Attribute
    {
    }
}
