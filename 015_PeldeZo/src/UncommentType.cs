/*
 * Modes for Uncommenter; CommentToWhitespace is another name for the value of Remove.
 */
namespace PeldeZo
{
    enum UncommentType
    {
        Remove,
        Replace,
        CommentToWhitespace = Remove
    }
}
