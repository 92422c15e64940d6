using System;

namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
    /// Definition for attribute that marking events to send MetaData to the connected 
    /// consumers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
    public class ELRARIOServerMetaDataEvent : Attribute
    {
        public ELRARIOServerMetaDataEvent()
        {
        }
    }
}
