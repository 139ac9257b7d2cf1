/*
 * Fields shared by all requests: project, source text and languages.
 */
namespace VelnoBex.Interfaces
{
    public interface ITMReqData
    {
        int ProjectId { get; set; }
        string SrcStr { get; set; }
        int SrcLang { get; set; }
        int TrgLang { get; set; }
    }
}
