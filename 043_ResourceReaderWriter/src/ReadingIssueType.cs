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
    ASSEMBLY_LOAD_ERROR = 6,
    FONT_NOT_INSTALLED = MissingFont,
    TYPE_LOAD_ERROR = MissingType,
    FRAMEWORK_ERROR = DifferentOriginalFramework,
  }
}
