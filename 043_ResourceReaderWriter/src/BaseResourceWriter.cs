/*
 * Base for resource writers. The add methods are empty virtuals, and the comment overload drops
 * its comment and forwards, so only a derived writer stores anything. AddBlobData replays blobs
 * collected by a reader as raw typed data. CopyMissingResourceData sends a reader's entries
 * through the skip-duplicates add, so keys already written are left alone.
 */
using System.Collections;
using DnDotNet.ReflectionHelper;
using ReflectionHelper;

namespace ResourceReaderWriter
{
    public class BaseResourceWriter
    {
        public virtual void AddResource(string key, string data)
        {
        }

        public virtual void AddResource(string key, string data, string comment)
        {
            AddResource(key, data);
        }

        public virtual void AddResource(string key, object data)
        {
        }

        public virtual void AddBlobResource(string key, string typestring, byte[] serilaizeddata)
        {
        }

        public virtual void AddResourceButSkipDuplicates(string key, object data)
        {
        }

        #region IFrameworkResourceWriter Members

        public virtual void Close()
        {
        }

        #endregion

        public void AddBlobData(Hashtable blobdata)
        {
            var e = blobdata.GetEnumerator();
            while (e.MoveNext())
            {
                // Entries with a non-string key, or with a value that is not a ResBlobContainer,
                // are skipped without notice.
                if (e.Key is not string key)
                {
                    continue;
                }

                if (e.Value is not ResBlobContainer blob)
                {
                    continue;
                }

                AddBlobResource(key, blob.TypeName, blob.SerializedData);
            }
        }

        public void CopyMissingResourceData(BaseResourceReader reader)
        {
            var e = reader.GetResourceEnumerator();
            while (e.MoveNext())
            {
                if (e.Key == null)
                {
                    continue;
                }

                if (e.Value == null)
                {
                    continue;
                }

                AddResourceButSkipDuplicates(e.Key as string, e.Value);
            }
        }
    }
}
