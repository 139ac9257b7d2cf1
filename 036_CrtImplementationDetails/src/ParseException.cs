/*
 * Exception that carries a numeric error code in HResult, or 0 by default.
 */
using System;

internal class ParseException : Exception
{
    // Constructors
    public ParseException(uint error)
    {
        // The cast keeps the bits, so codes above int.MaxValue become negative HResults.
        HResult = (int)error;
    }

    public ParseException()
    {
        HResult = 0;
    }
}
