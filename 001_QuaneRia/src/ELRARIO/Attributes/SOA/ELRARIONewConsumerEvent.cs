/*
 * Marker attribute with no members; without AttributeUsage it takes the defaults of any target,
 * once.
 */
using QuaneRia.OTS;
using System;

namespace ELRARIO.Attributes.SOA
{
    public class ELRARIONewConsumerEvent : Attribute
    {
    }
}
