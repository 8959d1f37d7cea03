/*
 * Declares a callback taking a stream, an exception and a by-reference swallow flag that the
 * handler can set.
 */
using System;
using System.IO;
using QuavoRix.Streams;

namespace QuavoRix.Streams;

public delegate void AfterStreamDisposedCallback(Stream stream, Exception exception, ref bool swallowException);
