/*
 * Carries one terminology check request: source and target text with their language ids, switches
 * that choose term and blocked-word checks, and a list that collects error messages.
 */
using System.Collections.Generic;

using VelnoBex.Data;
using VelnoBex.Interfaces;

namespace VelnoBex.Data
{
    class TerminologyCheckData : ITerminologyCheckData
    {
        List<string> m_ErrMsgList;

        /// <summary>
        /// The message list starts empty so checks can add to it without a null test; the setter
        /// can still replace it.
        /// </summary>
        public TerminologyCheckData ()
        {
            m_ErrMsgList = new List<string>();
        }

        public int ProjectId { get; set; }

        public string SrcStr { get; set; }
        public int SrcLang { get; set; }
        public int TrgLang { get; set; }
        public string TrgStr { get; set; }

        public bool TermCheck { get; set; }
        public bool BlockCheck { get; set; }
        public bool CheckTarget { get; set; }

        public List<string> ErrMsgList
        {
            get { return m_ErrMsgList; }
            set { m_ErrMsgList = value; }
        }
    }
}
