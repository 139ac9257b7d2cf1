/*
 * Separates glossary connections, matched by file path, from project connections, matched by id.
 */
namespace VelnoBex.Data
{
    public enum TMType
    {
        GlossaryTM,
        ProjectTM
    }
}
