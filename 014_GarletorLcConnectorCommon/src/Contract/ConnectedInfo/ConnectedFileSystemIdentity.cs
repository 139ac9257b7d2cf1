using Newtonsoft.Json;

namespace Garletor.Lc.Connector.Common.Contract.ConnectedInfo
{
  /// <summary>
  /// Provides information to link files to connected repositories.
  /// </summary>
  public class ConnectedFileSystemIdentity
  {
    /// <summary>Gets or sets the id of this entry.</summary>
    /// <value>The id of this entry.</value>
    [JsonProperty("id")]
    public string Id { get; set; }

    /// <summary>Gets a value indicating whether this instance is valid.</summary>
    /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
    [JsonIgnore]
    public bool IsValid => !string.IsNullOrWhiteSpace(Reference);

    /// <summary>Gets or sets the name of this entry.</summary>
    /// <value>The name of this entry.</value>
    [JsonProperty("name")]
    public string Name { get; set; }

    /// <summary>Gets or sets the parent id of this entry.</summary>
    /// <value>The id of the parent entry.</value>
    [JsonProperty("parentId")]
    public string ParentId { get; set; }

    /// <summary>Gets or sets the reference of this entry.</summary>
    /// <value>The reference of this entry.</value>
    [JsonProperty("reference")]
    public string Reference { get; set; }
  }
}
