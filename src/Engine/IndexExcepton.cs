/*
 * Exception for indexing errors, built from a message alone or from a message with an inner
 * exception.
 */
using System;

namespace Telerik.Search.Engine
{
	public class IndexExcepton : Exception
	{
        public IndexExcepton(string message)
			: base(message)
		{ }

        public IndexExcepton(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}
}
