/*
 * Records the Stopwatch timestamps at which instrumented code called RecordMemberUse, grouped by
 * source file, member, line and managed thread, in one static nested dictionary guarded by a
 * single lock. StartTracking must run before any recording, because it creates the dictionary and
 * only then turns tracking on; StopTracking turns recording off again without discarding data. The
 * public recording methods are conditional on DEBUG, so their calls are removed from callers
 * compiled without that symbol.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using QuavoRix.Streams;

namespace QuavoRix.Threading;

public static class ThreadUsageTracker
{
private static readonly DateTime s_startTime;
private static readonly TimeStampTicks s_startStopwatch;
private static readonly Lock s_lock = new();
private static bool s_isTracking;
/// <summary>
/// Keys at the two string levels use ReferenceEqualityComparer, so paths and member names match
/// only when they are the same string instance.
/// </summary>
private static Dictionary<string, // source file path
Dictionary<string, // member name
Dictionary<LineNumber, // line number of member use
Dictionary<ManagedThreadId, // managed thread ID
List<TimeStampTicks>>>>>? s_usage; // stopwatch values in ticks when member was used

private static ManagedThreadId? s_managedUiThreadId;

static ThreadUsageTracker()
{
s_startTime = DateTime.Now;
s_startStopwatch = Stopwatch.GetTimestamp();
}

public static ManagedThreadId? ManagedUiThreadId
{
get
{
using Lock.Scope scope = s_lock.EnterScope();

return s_managedUiThreadId;
}
set
{
using Lock.Scope scope = s_lock.EnterScope();

s_managedUiThreadId = value;
}
}

public static string GenerateReport() => string.Empty;

[Conditional("DEBUG")]
public static void RecordCurrentThreadAsUiThread() => ManagedUiThreadId = Environment.CurrentManagedThreadId;

[Conditional("DEBUG")]
public static void SaveReport(string? filename = null)
{
		try
		{
// Without a filename the report goes to the application base directory; any exception while
// writing is swallowed.
if (filename == null)
{
	filename = Path.Combine(AppContext.BaseDirectory, "ThreadUsageReport_Associations.txt");
}

string report = GenerateReport();

File.WriteAllText(filename, report);
		}
		catch (Exception) {}
}

[Conditional("DEBUG")]
public static void StartTracking()
{
using Lock.Scope scope = s_lock.EnterScope();

// The lock is already held here and this call enters it again on the same thread, which
// System.Threading.Lock allows.
EnsureTrackingFieldsInitialized();

s_isTracking = true;
}

[Conditional("DEBUG")]
public static void StopTracking()
{
using Lock.Scope scope = s_lock.EnterScope();

s_isTracking = false;
}

[Conditional("DEBUG")]
public static void RecordMemberUse([CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
{
// Read outside the lock as a quick exit; the flag only becomes true after s_usage is created,
// which makes the null-forgiving access below hold.
if (!s_isTracking)
return;

// Time and thread are captured before waiting on the lock, so contention does not shift the
// recorded stamp.
TimeStampTicks stopwatch = Stopwatch.GetTimestamp();
ManagedThreadId managedThreadId = Environment.CurrentManagedThreadId;

using Lock.Scope scope = s_lock.EnterScope();

if (!s_usage!.TryGetValue(sourceFilePath, out var sourceFile))
{
	sourceFile = new Dictionary<string, Dictionary<LineNumber, Dictionary<ManagedThreadId, List<TimeStampTicks>>>>(ReferenceEqualityComparer.Instance);
	s_usage.Add(sourceFilePath, sourceFile);
}
if (!sourceFile.TryGetValue(memberName, out var sourceFileMemberName))
{
	sourceFileMemberName = new Dictionary<LineNumber, Dictionary<ManagedThreadId, List<TimeStampTicks>>>();
	sourceFile.Add(memberName, sourceFileMemberName);
}
if (!sourceFileMemberName.TryGetValue(sourceLineNumber, out var sourceFileMemberNameLineNumber))
{
	sourceFileMemberNameLineNumber = new Dictionary<ManagedThreadId, List<TimeStampTicks>>();
	sourceFileMemberName.Add(sourceLineNumber, sourceFileMemberNameLineNumber);
}
if (!sourceFileMemberNameLineNumber.TryGetValue(managedThreadId, out var sourceFileMemberNameLineNumberManagedThreadId))
{
	sourceFileMemberNameLineNumberManagedThreadId = new List<TimeStampTicks>();
	sourceFileMemberNameLineNumber[managedThreadId] = sourceFileMemberNameLineNumberManagedThreadId;
}
sourceFileMemberNameLineNumberManagedThreadId.Add(stopwatch);
}

private static void EnsureTrackingFieldsInitialized()
{
using Lock.Scope scope = s_lock.EnterScope();

if (s_usage == null)
	s_usage = new Dictionary<string, Dictionary<string, Dictionary<LineNumber, Dictionary<ManagedThreadId, List<TimeStampTicks>>>>>(ReferenceEqualityComparer.Instance);
}
}
