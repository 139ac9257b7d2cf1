namespace ResourceReaderWriter
{
  /// <summary>
  /// Values are explicit numbers, so existing names keep their numeric values.
  /// </summary>
  public enum ReadingIssueType
  {
    None = 0,
    MissingFont = 1,
    MissingType = 2,
    DifferentOriginalFramework = 3,
    ParseError = 4,
    Comment = 5,
  }
}
