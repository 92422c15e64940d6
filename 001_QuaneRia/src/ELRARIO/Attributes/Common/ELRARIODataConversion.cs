/*
 * Attribute that picks how event payloads are converted to bytes; if it is not set, it keeps the
 * default conversion type from DefaultsAndConstants.
 */
using System;
using ELRARIO.Internal;

namespace ELRARIO.Attributes.Common
{
  [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
  public class ELRARIODataConversion : Attribute
  {
    ELRARIODataConversionType conversionType = DefaultsAndConstants.defaultDataConversionType;

    public ELRARIODataConversionType DataConversionType
    {
      set { this.conversionType = value; }
      get { return this.conversionType; }
    }
  }
}
