using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Provider of external project connections.
    /// </summary>
    public abstract class ExternalTools : AddInComponentWithInstance, IPAINetExternalTools
    {
        /// <summary>
        /// Null means the add-in cannot open the project identified by openId.
        /// </summary>
        public virtual IPAINetExtProject ToolOpenExtProject(string openId)
        {
            return null;
        }
    }
}
