/*
 * Declares five exception types that server code throws to tell failures apart. These are
 * connection problems, errors reported by the server and another device bound to the game, plus
 * ServerWaitException and ServerUpdateRequiredException. Each type has the three usual
 * constructors and a serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Server
{
	public class ServerConnectionProblemException : Exception
	{
		public ServerConnectionProblemException()
		{
		}

		/// <summary>
		/// Callers pass a fixed text, the request's error string or an empty string as the message.
		/// </summary>
		public ServerConnectionProblemException(string message) : base(message)
		{
		}

		public ServerConnectionProblemException(string message, Exception inner) : base(message, inner)
		{
		}

		protected ServerConnectionProblemException(SerializationInfo info, StreamingContext context)
		{
		}
	}

	public class ServerWaitException : Exception
	{
		public ServerWaitException()
		{
		}

		public ServerWaitException(string message) : base(message)
		{
		}

		public ServerWaitException(string message, Exception inner) : base(message, inner)
		{
		}

		protected ServerWaitException(SerializationInfo info, StreamingContext context)
		{
		}
	}

	/// <summary>
	/// Used when a reply arrives but is null, reports an error field, or fails a file-path check.
	/// </summary>
	public class ServerErrorException : Exception
	{
		public ServerErrorException()
		{
		}

		public ServerErrorException(string message) : base(message)
		{
		}

		public ServerErrorException(string message, Exception inner) : base(message, inner)
		{
		}

		protected ServerErrorException(SerializationInfo info, StreamingContext context)
		{
		}
	}

	/// <summary>
	/// Thrown by PingServer when the server reports a device ID other than this device's.
	/// </summary>
	public class ServerAnotherDeviceConnectedException : Exception
	{
		public ServerAnotherDeviceConnectedException()
		{
		}

		public ServerAnotherDeviceConnectedException(string message) : base(message)
		{
		}

		public ServerAnotherDeviceConnectedException(string message, Exception inner) : base(message, inner)
		{
		}

		protected ServerAnotherDeviceConnectedException(SerializationInfo info, StreamingContext context)
		{
		}
	}

	public class ServerUpdateRequiredException : Exception
	{
		public ServerUpdateRequiredException()
		{
		}

		public ServerUpdateRequiredException(string message) : base(message)
		{
		}

		public ServerUpdateRequiredException(string message, Exception inner) : base(message, inner)
		{
		}

		protected ServerUpdateRequiredException(SerializationInfo info, StreamingContext context)
		{
		}
	}
}
