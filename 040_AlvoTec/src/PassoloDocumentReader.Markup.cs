using Garletor.FileTypeSupport.Framework.Bilingual;
using Garletor.FileTypeSupport.Framework.BilingualApi;

namespace AlvoTec
{
    partial class PassoloDocumentReader
    {
        /// <summary>
        /// The text of a segment, tag pair or marker: its items in order, with tags rebuilt as host tags. A
        /// missing target segment gives "".
        /// </summary>
        private string get_list_text(IAbstractMarkupDataContainer list)
        {
            string txt = "";
            if (list == null)
            {
                return txt;
            }
            foreach (IAbstractMarkupData item in list)
            {
                if (item is Text)
                    txt += get_text_text((Text)item);
                else if (item is TagPair)
                    txt += get_tag_pair_text((TagPair)item);
                else if (item is PlaceholderTag)
                    txt += get_placeholder_text((PlaceholderTag)item);
                else if (item is CommentMarker)
                    txt += get_comments_text((CommentMarker)item);
                else if (item is FeedbackMarker)
                    txt += get_feedback_text((FeedbackMarker)item);
                else if (item is RevisionMarker)
                    txt += get_revision_text((RevisionMarker)item);
                else
                    log_error("unknown markup " + item.GetType().Name);
            }
            return txt;
        }
    }
}
