namespace ReflectionHelper
{
  /// <summary>
  /// Signature state of a parsed assembly. The parser (QuarovioAssemblyInfoProvider) and the target
  /// generation use two vocabularies for the same four states, so each pair shares one value: a
  /// delay-signed assembly is the one whose strong-name verification fails.
  /// </summary>
  public enum EnmAssemblySignature
  {
    Unknown = 0,
    UndefinedAssembly = Unknown,
    Unsigned = 1,
    NoAssembly = Unsigned,
    Valid = 2,
    SignedAssembly = Valid,
    Invalid = 3,
    DelaySignedAssembly = Invalid
  }
}
