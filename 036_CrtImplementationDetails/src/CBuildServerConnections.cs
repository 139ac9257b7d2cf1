/// <summary>
/// Holds three connector references, all null until a caller assigns them, so code can test whether
/// each slot is filled.
/// </summary>
internal class CBuildServerConnections
{
    // Public Fields
    public CBuildServerConnector Connector10;
    public CBuildServerConnector Connector11;
    public CBuildServerConnector Connector20;

    // Constructor
    public CBuildServerConnections()
    {
        Connector10 = null;
        Connector11 = null;
        Connector20 = null;
    }
}
