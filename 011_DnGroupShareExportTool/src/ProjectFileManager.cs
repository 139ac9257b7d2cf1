/*
 * Declares a class with two public methods whose bodies perform no work when called.
 */
using Garletor.Community.GroupShareKit.Models.Request;

namespace DnGroupShareExportTool
{
    public class ProjectFileManager
    {
        public void addFile(string fileName, string languageCode)
        {
        }

        public void changeGuids()
        {
        }

    }
}
