/*
 * Exception type that only passes its message on to the base Exception.
 */
using System;

public class IntentionallyCausedException : Exception
{
	public IntentionallyCausedException( string Message ) : base( Message ) { }
}
