/*
 * Lets an add-in supply a segmenter for a language id; the default returns null.
 */
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    public abstract class Segmentation : AddInComponentWithInstance, IPAINetSegmentation
    {
        public virtual IPAINetSegmenter GetSegmenter(int landid)
        {
            return null;
        }
    }
}
