/*
 * Exception with no message or data of its own.
 */
using System;

internal class UserException : Exception
{
    public UserException()
    {
    }
}
