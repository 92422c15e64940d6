using System;
using ELRARIO.Internal;

namespace ELRARIO.Attributes.CSSA
{
  /// <summary>
  /// CSSA atribute that defines if it's a client or a server.
  /// </summary>
  [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
  public class ELRARIOMode : Attribute
  {
    /// <summary>
    /// With no assignment, this holds the enum's zero value.
    /// </summary>
    private ELRARIOModeType modeKind;
    #region Properties

    public ELRARIOModeType ELRARIOModeKind
    {
      set { this.modeKind = value; }
      get { return this.modeKind; }
    }

    #endregion

  }
}
