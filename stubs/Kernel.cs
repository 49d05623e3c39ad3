// Stand-in for kernel32 and advapi32: the last error, files, INI settings, message text, time,
// version, threads, events, pipes, processes and an in-memory registry. Files, folders, time,
// threads, pipes and processes are this machine's own; kernel objects and registry keys get their
// handles from the shared table (Handles).
global using static Kernel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Threading;

internal static unsafe class Kernel
{
	internal static uint GetLastError() => Handles.LastError;

	private static int Fail(uint error)
	{
		Handles.LastError = error;
		return 0;
	}

	// Runs a file operation: 1, or 0 with the Win32 error the exception carries (HRESULT 0x8007xxxx).
	private static int Io(Action action)
	{
		try
		{
			action();
			return 1;
		}
		catch (SystemException e) when ((uint)e.HResult >> 16 == 0x8007)
		{
			return Fail((uint)e.HResult & 0xFFFF);
		}
	}

	// Writes the text and its NUL.
	private static void Put(string text, char* buffer)
	{
		for (int i = 0; i < text.Length; i++)
			buffer[i] = text[i];
		buffer[text.Length] = '\0';
	}

	internal static int CopyFileW(char* existingFileName, char* newFileName, int failIfExists)
	{
		string from = new string(existingFileName), to = new string(newFileName);
		return Io(() => File.Copy(from, to, failIfExists == 0));
	}

	internal static int DeleteFileW(char* fileName)
	{
		string path = new string(fileName);
		return File.Exists(path) ? Io(() => File.Delete(path)) : Fail(2);
	}

	// Makes one level only: the parent must exist (3), the path must not (183).
	internal static int CreateDirectoryW(char* pathName, _SECURITY_ATTRIBUTES* securityAttributes)
	{
		string path = new string(pathName);
		if (Directory.Exists(path) || File.Exists(path))
			return Fail(183);
		return Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(path).TrimEnd('/', '\\'))) ? Io(() => Directory.CreateDirectory(path)) : Fail(3);
	}

	// A buffer too small gets nothing and the length needed with the NUL.
	internal static uint GetCurrentDirectoryW(uint bufferLength, char* buffer)
	{
		string directory = Directory.GetCurrentDirectory();
		if (bufferLength <= directory.Length)
			return (uint)directory.Length + 1;
		Put(directory, buffer);
		return (uint)directory.Length;
	}

	// The trimmed value of the key in the section (both case-insensitive), or null when the file,
	// the section or the key is missing.
	private static string Profile(char* appName, char* keyName, char* fileName)
	{
		string file = new string(fileName), section = new string(appName), key = new string(keyName);
		if (!File.Exists(file))
			return null;
		bool inside = false;
		foreach (string text in File.ReadAllLines(file))
		{
			string line = text.Trim();
			int equals = line.IndexOf('=');
			if (line.StartsWith("["))
				inside = string.Equals(line.Substring(1).Split(']')[0].Trim(), section, StringComparison.OrdinalIgnoreCase);
			else if (inside && equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
				return line.Substring(equals + 1).Trim();
		}
		return null;
	}

	// The value (or the default) is cut to size - 1 characters; the count copied is returned.
	internal static uint GetPrivateProfileStringW(char* appName, char* keyName, char* defaultValue, char* returnedString, uint size, char* fileName)
	{
		string value = Profile(appName, keyName, fileName) ?? new string(defaultValue);
		if (size == 0)
			return 0;
		if (value.Length >= size)
			value = value.Substring(0, (int)size - 1);
		Put(value, returnedString);
		return (uint)value.Length;
	}

	// Reads an optional sign and the leading digits; an empty value gives the default, no digits 0.
	internal static uint GetPrivateProfileIntW(char* appName, char* keyName, int defaultValue, char* fileName)
	{
		string value = Profile(appName, keyName, fileName);
		if (string.IsNullOrEmpty(value))
			return (uint)defaultValue;
		int sign = value.StartsWith("-") ? -1 : 1, i = sign < 0 || value.StartsWith("+") ? 1 : 0, number = 0;
		while (i < value.Length && value[i] >= '0' && value[i] <= '9')
			number = number * 10 + value[i++] - '0';
		return (uint)(sign * number);
	}

	// A system message ends with a line break unless the low byte of the flags sets a width.
	internal static uint FormatMessageW(uint flags, void* source, uint messageId, uint languageId, char* buffer, uint size, sbyte** arguments)
	{
		string text = new System.ComponentModel.Win32Exception((int)messageId).Message + ((flags & 255) == 0 ? "\r\n" : "");
		if (text.Length >= size)
			return (uint)Fail(122);
		Put(text, buffer);
		return (uint)text.Length;
	}

	internal static long _time64(long* time)
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		if (time != null)
			*time = now;
		return now;
	}

	private static readonly tm* localTime = (tm*)Marshal.AllocHGlobal(sizeof(tm));

	internal static tm* _localtime64(long* time)
	{
		if (time == null || *time < 0)
			return null;
		DateTime t = DateTimeOffset.FromUnixTimeSeconds(*time).LocalDateTime;
		*localTime = new tm { tm_sec = t.Second, tm_min = t.Minute, tm_hour = t.Hour, tm_mday = t.Day, tm_mon = t.Month - 1, tm_year = t.Year - 1900, tm_wday = (int)t.DayOfWeek, tm_yday = t.DayOfYear - 1, tm_isdst = t.IsDaylightSavingTime() ? 1 : 0 };
		return localTime;
	}

	// What NT 6.2 and later report to a program without a compatibility manifest: 6.2, build 9200
	// in the high word, whose top bit is clear on NT.
	internal static uint GetVersion() => 9200u << 16 | 2u << 8 | 6u;

	internal static uint GetCurrentThreadId() => (uint)Thread.CurrentThread.ManagedThreadId;

	// INFINITE (0xFFFFFFFF) becomes -1, .NET's infinite timeout.
	internal static void Sleep(uint milliseconds) => Thread.Sleep((int)milliseconds);

	internal static ulong GetTickCount64() => (ulong)(Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000));

	// Kernel objects: an event is an EventWaitHandle, a thread a Thread, a process a Process and a
	// pipe end a PipeStream.
	internal static void* CreateEventW(_SECURITY_ATTRIBUTES* eventAttributes, int manualReset, int initialState, char* name) =>
		(void*)Handles.Add(new EventWaitHandle(initialState != 0, manualReset != 0 ? EventResetMode.ManualReset : EventResetMode.AutoReset));

	internal static void* CreateThread(_SECURITY_ATTRIBUTES* threadAttributes, uint stackSize, delegate*<void*, uint> startAddress, void* parameter, uint creationFlags, uint* threadId)
	{
		IntPtr start = (IntPtr)startAddress, argument = (IntPtr)parameter;
		Thread thread = new Thread(() => ((delegate*<void*, uint>)start)((void*)argument)) { IsBackground = true };
		if (threadId != null)
			*threadId = (uint)thread.ManagedThreadId;
		thread.Start();
		return (void*)Handles.Add(thread);
	}

	internal static int CreatePipe(void** readPipe, void** writePipe, _SECURITY_ATTRIBUTES* pipeAttributes, uint size)
	{
		AnonymousPipeServerStream read = new AnonymousPipeServerStream(PipeDirection.In);
		*readPipe = (void*)Handles.Add(read);
		*writePipe = (void*)Handles.Add(new AnonymousPipeClientStream(PipeDirection.Out, read.ClientSafePipeHandle));
		return 1;
	}

	// Simplified: the application (or, when null, the command line's first word, quoted or not)
	// runs with the rest of the command line; gives the process handle, or null and the error.
	internal static void* CreateProcessW(char* applicationName, char* commandLine)
	{
		string line = new string(commandLine).Trim();
		int end = line.StartsWith("\"") ? line.IndexOf('"', 1) + 1 : line.IndexOf(' ');
		if (end <= 0)
			end = line.Length;
		string file = applicationName != null ? new string(applicationName) : line.Substring(0, end).Trim('"');
		try
		{
			return (void*)Handles.Add(Process.Start(new ProcessStartInfo(file, line.Substring(end).Trim()) { UseShellExecute = false }));
		}
		catch (System.ComponentModel.Win32Exception e)
		{
			return (void*)Fail((uint)e.NativeErrorCode);
		}
	}

	// 0 when signalled (a thread or process when it has ended), 258 on timeout.
	internal static uint WaitForSingleObject(int handle, uint milliseconds)
	{
		int wait = (int)milliseconds;
		bool? signalled = Handles.Get<object>(handle) switch
		{
			WaitHandle e => e.WaitOne(wait),
			Thread t => t.Join(wait),
			Process p => p.WaitForExit(wait),
			_ => null,
		};
		if (signalled != null)
			return signalled.Value ? 0u : 258u;
		Handles.LastError = 6;
		return 0xFFFFFFFF;
	}

	internal static int SetEvent(int handle) => Handles.Get<EventWaitHandle>(handle)?.Set() == true ? 1 : Fail(6);

	internal static int SetEvent(void* handle) => SetEvent((int)handle);

	internal static int CloseHandle(uint handle)
	{
		object value = Handles.Get<object>((int)handle);
		if (!(value is WaitHandle || value is Thread || value is Process || value is Stream) || !Handles.Remove((int)handle))
			return Fail(6);
		(value as IDisposable)?.Dispose();
		return 1;
	}

	internal static int TerminateThread(int handle, uint exitCode)
	{
		Thread thread = Handles.Get<Thread>(handle);
		if (thread == null)
			return Fail(6);
		thread.Abort();
		return 1;
	}

	// A process that has already ended cannot be terminated (5).
	internal static int TerminateProcess(uint handle, uint exitCode)
	{
		Process process = Handles.Get<Process>((int)handle);
		if (process == null)
			return Fail(6);
		try
		{
			process.Kill();
			return 1;
		}
		catch (Exception)
		{
			return Fail(5);
		}
	}

	// A registry key: subkeys and typed values, names case-insensitive. Registry calls return
	// their error instead of setting the last one.
	private sealed class Key
	{
		internal readonly Dictionary<string, Key> Keys = new Dictionary<string, Key>(StringComparer.OrdinalIgnoreCase);
		internal readonly Dictionary<string, (uint Type, byte[] Data)> Values = new Dictionary<string, (uint, byte[])>(StringComparer.OrdinalIgnoreCase);
	}

	private static readonly Key currentUser = new Key();

	// HKEY_CURRENT_USER is the predefined 0x80000001; other keys are handles from the table.
	private static Key Open(HKEY__* key) => (uint)key == 0x80000001u ? currentUser : Handles.Get<Key>((int)key);

	// Simplified: opens the subkey path under the key, making the keys it lacks.
	internal static int RegCreateKeyExW(HKEY__* key, char* subKey, HKEY__** result)
	{
		Key current = Open(key);
		if (current == null)
			return 6;
		foreach (string name in new string(subKey).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
		{
			if (!current.Keys.TryGetValue(name, out Key child))
				current.Keys[name] = child = new Key();
			current = child;
		}
		*result = (HKEY__*)Handles.Add(current);
		return 0;
	}

	// The size is always reported; data that does not fit gives 234 (more data).
	internal static int RegQueryValueExW(HKEY__* key, char* valueName, uint* reserved, uint* type, byte* data, uint* dataSize)
	{
		Key current = Open(key);
		if (current == null)
			return 6;
		if (!current.Values.TryGetValue(new string(valueName), out var value))
			return 2;
		if (type != null)
			*type = value.Type;
		if (dataSize == null)
			return data == null ? 0 : 87;
		uint room = *dataSize;
		*dataSize = (uint)value.Data.Length;
		if (data == null)
			return 0;
		if (room < value.Data.Length)
			return 234;
		for (int i = 0; i < value.Data.Length; i++)
			data[i] = value.Data[i];
		return 0;
	}

	internal static int RegSetValueExW(HKEY__* key, char* valueName, uint reserved, uint type, byte* data, uint dataSize)
	{
		Key current = Open(key);
		if (current == null)
			return 6;
		byte[] bytes = new byte[dataSize];
		for (int i = 0; i < bytes.Length; i++)
			bytes[i] = data[i];
		current.Values[new string(valueName)] = (type, bytes);
		return 0;
	}

	internal static int RegCloseKey(HKEY__* key) => (uint)key == 0x80000001u || Open(key) != null && Handles.Remove((int)key) ? 0 : 6;

	internal static int RegDeleteValueW(HKEY__* key, char* valueName)
	{
		Key current = Open(key);
		return current == null ? 6 : current.Values.Remove(new string(valueName)) ? 0 : 2;
	}
}
