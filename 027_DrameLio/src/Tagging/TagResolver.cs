using System;
using System.Collections.Generic;
using System.Text;

namespace DrameLio.Tagging
{
    /// <summary>
    /// Helper class for the conversion of tags from PTX-format to ITD-format and back.
    /// </summary>
    public class TagResolver
    {
        /// <summary>
        /// Break up a PTX source string into ITD format. All fragments are appended to a 
        /// different output strings. For each different tag type (single-text, start, end,
        /// placeholder) a fragment is stored.
        /// A PTX tag might have several tagged fragments, that are taggable separately
        /// (changeable without changing the whole source string as in editable fragments,
        /// tagged fragments in PTX tags or replaceable fragments).
        /// During the process, the tags are stripped from the source and are only saved
        /// in the tag container. 
        /// Only tags that fit in the ITD-scheme are kept, if the tag is screwed, it's 
        /// not recoglnised, if the tag however holds a tagged fragment or an editable
        /// fragment, it's recognised, but the prefix is stripped of.
        /// </summary>
        /// <param name="ptxstring"></param>
        /// <param name="tagContainer"></param>
        /// <param name="itdStringList"></param>
        /// <returns></returns>
        public static bool PrepareITDFromPTXForSearch(PTXString ptxString, TagContainer tagContainer, List<string> itdStringList)
        {
            // Entry 0 is the whole string with ITD markers, followed by the sub-segments of every
            // tag in tag order.
            itdStringList.Clear();
            PTXTagHelperArray tags = new PTXTagHelperArray(ptxString);
            tags.CalcualteITDTags();
            /// ptxstring is transferred via the first strings in the list, all
            /// other strings are the tagged fragments
            itdStringList.Add(ptxString.GetITDString(tags));

            PTXTagHelper pth = null;
            for (int i = 0; i < tags.Count; i++)
            {
                pth = tags[i];
                for (int j = 0; j < pth.GetSubSegmentCount(); j++)
                {
                    itdStringList.Add(pth.GetSubSegment(j));
                }
            }
            // The container is keyed by ITD marker, which PreparePTXFromITD uses to get the
            // original tags back.
            tags.PopulateTagcontainer(tagContainer);
            return true;
        }

        /// <summary>
        /// Break up a PTX source and target string into ITD format. All fragments are 
        /// appended to a different source and target output strings. For each different 
        /// tag type (single-text, start, end, placeholder) a fragment is stored.
        /// A PTX tag might have several tagged fragments, that are taggable separately
        /// (changeable without changing the whole source string as in editable fragments,
        /// tagged fragments in PTX tags or replaceable fragments).
        /// During the process, the tags are stripped from the source and are only saved
        /// in the tag container. 
        /// Only tags that fit in the ITD-scheme are kept, if the tag is screwed, it's 
        /// not recoglnised, if the tag however holds a tagged fragment or an editable
        /// fragment, it's recognised, but the prefix is stripped of.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="itdSources"></param>
        /// <param name="itdTargets"></param>
        /// <returns></returns>
        public static bool PrepareITDFromPTXForStore(PTXString source, PTXString target, List<string> itdSources, List<string> itdTargets)
        {
            itdSources.Clear();
            itdTargets.Clear();
            PTXTagHelperArray srcTags = new PTXTagHelperArray(source);
            PTXTagHelperArray trgTags = new PTXTagHelperArray(target);
            /// first save the valuable information in the source tags
            srcTags.CalcualteITDTags();
            /// now target tags may be saved sparingly and so be adjusted to the source tags
            trgTags.RemapTags(srcTags);

            // Target markers use the remapped numbers, and dangling target tags give empty
            // markers, so they drop out of the string.
            itdSources.Add(source.GetITDString(srcTags));
            itdTargets.Add(target.GetITDString(trgTags));

            PTXTagHelper srcTag = null;
            PTXTagHelper trgTag = null;
            // Only tag numbers present on both sides are paired. Fragments are added only when the
            // counts match, so itdSources[k] and itdTargets[k] stay aligned.
            for (int i = 0; i < srcTags.Count; i++)
            {
                // find the corresponding tags and add all tagged fragments to the list
                srcTag = srcTags[i];
                trgTag = trgTags.FindTag(srcTag);
                if (srcTag != null && trgTag != null
                    && srcTag.GetSubSegmentCount() == trgTag.GetSubSegmentCount())
                {
                    for (int j = 0; j < srcTag.GetSubSegmentCount(); j++)
                    {
                        itdSources.Add(srcTag.GetSubSegment(j));
                        itdTargets.Add(trgTag.GetSubSegment(j));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The inverse function to the ones above. The prefix to markupp tags in ITD-format
        /// must have been stripped off. Only markup that is necessary for the PTX tags is
        /// to be given. ITDS-markup such as the show-function is not to be repeated here.
        /// The source string has been necessary to merge the ITD-markup back into PTX.
        /// ITD-Contextes and ITD-Sequence-Views are not necessary, since translated markup
        /// is not expected to be located in translated contextes.
        /// This function allows for the output to be machine translation output to be
        /// used as well.
        /// </summary>
        /// <param name="tagContainer">tagContainer</param>
        /// <param name="itdSources">itdSources should only contain the source</param>
        /// <param name="itdTargets">itdTargets should contain the translation of the source</param>
        /// <param name="ptxTarget">ptxTarget</param>
        /// <returns></returns>
        public static bool PreparePTXFromITD(TagContainer tagContainer, List<string> itdSources, List<string> itdTargets, ref string ptxTarget)
        {
            // First pass: collects the stored tag for each "<...>" in the source, in order, and
            // skips markers not in the container. If the tags come in the same order,
            // CalcualteITDTags gives them the numbers the forward pass gave.
            PTXTagArray srcTags = new PTXTagArray();
            // Index 0 must exist in both lists. It holds the whole string, and the fragments
            // follow from index 1.
            String src = String.Copy(itdSources[0]);
            String trg = String.Copy(itdTargets[0]);
            String sourcestring = src;
            while (true)
            {
                int pos = sourcestring.IndexOf('<');
                if (pos < 0)
                {
                    break;
                }
                int end = sourcestring.IndexOf('>', pos);
                if (end < 0)
                {
                    // A '<' with no '>' after it throws.
                    throw new System.ArgumentException();
                }
                string Tag = sourcestring.Substring(pos, end - pos + 1);
                String tt = string.Format("{0}", Tag);
                // try and find the tag in container
                String tagstr = tagContainer.GetTagString(tt);
                if (!String.IsNullOrEmpty(tagstr))
                {
                    if (tagstr.Length > 0)
                    {
                        PTXTag ptxtag = new PTXTag(tagstr);
                        srcTags.Add(ptxtag);
                    }
                }
                sourcestring = sourcestring.Substring(end + 1);
            }

            PTXTagHelperArray thas = new PTXTagHelperArray(srcTags);
            thas.CalcualteITDTags();
            // translate the tagged fragments
            int j = 1;
            // Fragments are read from itdTargets index 1 on, in the order the forward pass wrote
            // them. Too few fragments throws.
            for (int i = 0; i < thas.Count; i++)
            {
                PTXTagHelper pth = thas[i];
                for (int k = 0; k < pth.GetSubSegmentCount(); k++)
                {
                    if (j >= itdTargets.Count)
                    {
                        throw new System.ArgumentException();
                    }
                    pth.SetSubSegment(k, itdTargets[j++]);
                }
            }
            // now translate the actual string according to the new ptxstring
            StringBuilder strb = new StringBuilder();
            String transstring = trg;
            // Copies the target text and replaces each "<...>" with the first helper whose ITD
            // marker matches. A marker with no match is dropped, including literal bracketed text.
            while (true)
            {
                int pos = transstring.IndexOf('<');
                if (pos < 0)
                {
                    strb.Append(transstring);
                    break;
                }
                int end = transstring.IndexOf('>', pos);
                if (end < 0)
                {
                    throw new System.ArgumentException();
                }
                strb.Append(transstring.Substring(0, pos));
                String tag = transstring.Substring(pos, end - pos + 1);
                for (int i = 0; i < thas.Count; i++)
                {
                    if (tag == thas[i].GetITDTagAsString())
                    {
                        strb.Append(thas[i].GetTranslatedPTXTag());
                        break;
                    }
                }
                transstring = transstring.Substring(end + 1);
            }
            ptxTarget = strb.ToString();
            return true;
        }
    }
}
