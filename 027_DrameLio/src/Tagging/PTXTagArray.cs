/*
 * Ordered list of PTXTag objects, kept in the order the tags occur.
 */
using System.Collections.Generic;

namespace DrameLio.Tagging
{
    public class PTXTagArray : List<PTXTag>
    { }
}
