// Stand-in for the host automation library's resource type tag (QuarovioResourceTag): a resource type given by
// name or by number.
public partial class QuarovioResourceTag
{
    public QuarovioResourceTag(string name)
    {
        Name = name;
    }

    public QuarovioResourceTag(int name)
    {
        Name = name;
    }

    /// <summary>The type's name (string) or number (int).</summary>
    public object Name { get; set; }

    public override string ToString()
    {
        return System.Convert.ToString(Name);
    }
}
