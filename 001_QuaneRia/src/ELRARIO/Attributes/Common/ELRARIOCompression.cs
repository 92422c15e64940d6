using System;

namespace ELRARIO.Attributes.Common
{
    /// <summary>
    /// Specifies if the data compression should be used when sending data<br/><br/>
    /// 
    /// If the type is remote (ELRARIORemote customer attribute), specify the attribute on the ClassInfo level<br/>
    /// If the type is a POJO or Value instance, specify the attribute on the DataInfo level of such class
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]	// use AttributeTargets.All to prevent problems with extending container subclasses
    public class ELRARIOCompression : System.Attribute
    {
        /// <summary>
        /// The starting value is the library default, which also applies when the attribute is left
        /// out.
        /// </summary>
        private bool useCompression = ELRARIO.Internal.DefaultsAndConstants.defaultUseCompression;

        /// <value>
        /// Optional parameter. <br/><br/>
        /// true (default) - the data is compressed before sending it to the distributor<br/>
        /// false - the data is sent directly to the distributor
        /// </value>
        public bool UseCompression
        {
            get
            {
                return useCompression;
            }
            set
            {
                useCompression = value;
            }
        }
    }
}
