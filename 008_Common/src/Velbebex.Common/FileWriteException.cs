/*
 * Internal serializable exception that carries only a message and an optional inner exception, as
 * its base does.
 */
using System;

namespace Velbebex.Common
{
	[Serializable()]
	internal sealed class FileWriteException : Exception
	{

		public FileWriteException() { }

		public FileWriteException(string message) : base(message) { }

		public FileWriteException(string message, Exception inner) : base(message, inner) { }
	}
}
