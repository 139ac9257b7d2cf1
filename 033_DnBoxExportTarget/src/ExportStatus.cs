/*
 * Possible outcomes of an export: canceled, failed, finished, or None.
 */
namespace DnBoxExportTarget
{
    public enum ExportStatus
    {
        ExportCanceled,
        ExportFailed,
        ExportFinished,
        None
    }
}
