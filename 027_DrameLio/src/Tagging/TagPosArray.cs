/*
 * TagPos entries, added by ReplaceTags in ascending From order.
 */
using System.Collections.Generic;

namespace DrameLio.Tagging
{
    public class TagPosArray : List<TagPos>
    {
    }
}
