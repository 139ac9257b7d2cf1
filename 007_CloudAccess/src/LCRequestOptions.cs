/*
 * Lets subclasses append query parameters to a URL before ReadItems sends it; the base version
 * returns the URL unchanged.
 */
namespace CloudAccess {
    public class LCRequestOptions {
        public virtual string appendParams(string url) {
            return url;
        }
    }
}
