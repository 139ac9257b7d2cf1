/*
 * Store request adding GloPath and the target text.
 */
namespace VelnoBex.Interfaces
{
    public interface ITranslationStoreData : ITMReqData
    {
        string GloPath { get; set; }
        string TrgStr { get; set; }
    }
}
