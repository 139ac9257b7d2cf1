/*
 * An exception with no members of its own, recognised by its type.
 */
using System;

namespace BelviVel
{
    class FileCheckFailedException : Exception
    {
    }
}
