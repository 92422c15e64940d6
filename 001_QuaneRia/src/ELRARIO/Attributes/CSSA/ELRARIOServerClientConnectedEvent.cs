using System;

namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
    /// ELRARIOServerClientConnectedEvent.
    /// This class declares an event as a ELRARIOServerClientConnectedEvent event. 
    /// This event is fired when the server receives a connection request from a ELRARIOClient.
    /// </summary>
    /// <remarks>
    /// Multiple instances of the ELRARIOServerClientConnectedEvent can be declared in a ELRARIOServer.
    /// Please see the ELRARIO Developer Guide for more information on how to use this attribute.
    /// </remarks>
    /// /// <example>
    /// This sample shows how to declared a event in a ELRARIOServer as an ELRARIOServerClientConnectedEvent event.
    /// <code>
    /// using System;
    /// using ELRARIO.Attributes.CSSA;
    ///
    /// namespace ELRARIOExample
    /// {
    ///    [ELRARIOServer(ELRARIOModeType = ELRARIOModeType.NonSecure1,
    ///               ELRARIOAllowExclusive = ELRARIOAllowExclusive.All,
    ///               ELRARIOServiceName = "myService", 
    ///               ELRARIOUrl = "mh://QuaneRia@myComputerName:5151",
    ///               ELRARIOConversion = ELRARIODataConversionType.Managed,
    ///               ELRARIOLock = ELRARIOLockType.Managed)]
    ///    public class ELRARIOServerExample
    ///    {
    ///         [ELRARIOServerClientConnectedEvent]
    ///         public event ClientConnectionDelegate clientConnectionEvent;
    ///         public delegate void ClientConnectionDelegate(Guid clientId, string userId, bool connected);
    ///    }
    /// }
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
    public class ELRARIOServerClientConnectedEvent : Attribute
    {
    }
}
