using System;

namespace Garletor.Lc.Connector.Common.Contract.Exception
{
  /// <summary>
  /// Provide generic exception class for any issue which rises while authorization in provider system. This 
  /// might not be exhaustive hence new sub class of the exceptions might be added.
  /// </summary>
  public class ConnectorAuthenticationException : ConnectorException
  {
    /// <summary>
    /// base constructor
    /// </summary>
    public ConnectorAuthenticationException()
    {
    }

    /// <summary>
    /// base constructor
    /// </summary>
    public ConnectorAuthenticationException(string message) : base(message)
    {
    }

    /// <summary>
    /// base constructor
    /// </summary>
    public ConnectorAuthenticationException(string message, System.Exception inner) : base(message, inner)
    {
    }
  }
}
