/*
 * An exception that carries only a message, in the HTTP namespace.
 */
using System;


// ReSharper disable once CheckNamespace
namespace HTTP
{
	public class HTTPException : Exception
	{
		public HTTPException(string message)
			: base(message)
		{
		}
	}
}
