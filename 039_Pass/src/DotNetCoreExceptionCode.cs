/// <summary>
/// Lists exception kinds by name, with None as the default zero value.
/// </summary>
public enum DotNetCoreExceptionCode
{
    None,
    FileNotFoundException,
    SerializationException,
    MissingMethodException,
    TargetInvocationException,
    Exception,
}
