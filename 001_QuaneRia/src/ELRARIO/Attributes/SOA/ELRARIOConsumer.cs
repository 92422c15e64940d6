namespace ELRARIO.Attributes.SOA
{
	using System;
	using ELRARIO.Attributes.Internal;

	/// <summary>
	/// This attribute is the only ELRARIO attribute you need to apply when designing in the CSOA.<para />
	/// Applying this attribute to a proxy class indicates to ELRARIO that it must create a channel to enable
	/// you communicate with a remote service adaptor class
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public class ELRARIOConsumer : Attribute, ELRARIOMain
	{
		#region Properties
		/// <summary>
		/// Name of the service adaptor called (optional)<para />
		/// This naming is needed if the consumer wants to request more than one service from a provider.
		/// By default, ELRARIO checks the names of the service adaptor classes during validation and raises an
		/// exception. You can disable that check with the <c >ELRARIOConsumerConfig</c> helper class, or you can
		/// name the service explicitly.<para />
		/// Use <c >ELRARIOConsumerConfig</c> class for strong-typed design
		/// </summary>
		public string ELRARIOServiceName { get; set; }

		///<summary>
		/// URL of the service provider (optional)<para />
		/// If you want to access a service remotely, set this property.<para />
		/// Use <c >ELRARIOConsumerConfig</c> class for strong-typed design
		/// </summary>
		public string ELRARIOUrl { get; set; }
		#endregion Properties
	}
}
