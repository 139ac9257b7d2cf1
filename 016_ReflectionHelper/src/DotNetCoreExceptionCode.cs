/*
 * Named numeric codes for exception kinds, from None (0) to Exception (5).
 */
using DotNetCoreSupport.Common;
using System;

public enum DotNetCoreExceptionCode
{
	None = 0,
	FileNotFoundException = 1,
	SerializationException = 2,
	MissingMethodException = 3,
	TargetInvocationException = 4,
	Exception = 5
}
