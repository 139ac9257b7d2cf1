/*
 * Names a translation bundle file on Box and gives its local path.
 */
namespace DnBoxExportTarget
{
   public  class TranslationBundle
    {
        public string BoxCollaborationId { get; set; }
        public string Name { get; set; }
        public string LocalPath { get; set; }
    }
}
