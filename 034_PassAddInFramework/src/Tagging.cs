/*
 * Base for tagging: both TagString and UntagString return null by default, and a subclass
 * overrides them to return converted text.
 */
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Tagging service provider interface.
    /// </summary>
    public abstract class Tagging : AddInComponentWithInstance, IPAINetTagging
    {
        /// <summary>
        /// The default returns null rather than str.
        /// </summary>
        public virtual string TagString(string str, enmTagReasons reason, enmTagMode tagmode, int flags)
        {
            return null;
        }

        public virtual string UntagString(string tagstr, enmTagReasons reason, enmTagMode tagmode, int flags)
        {
            return null;
        }
    }
}
