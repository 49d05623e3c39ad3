/*
 * Drives the program's Win32 file, profile, message-text, time and redirector wrappers against a
 * real temporary directory, checking results and the codes GetLastError reports. xUnit builds a
 * new instance for each test, so each test gets its own directory and its own Native for the
 * native strings and zeroed buffers the calls take; Dispose releases both. The redirector tests
 * lay out a 40-byte block by hand and start a worker on it through Start. They then check that
 * RedirectorClose ends the worker and clears the block, whether it is called from the test thread
 * or from the worker itself.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;
using static Kernel;
using static Module1;

public unsafe class FilesSystemTests : IDisposable
{
	readonly Native n = new Native();
	readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

	public void Dispose()
	{
		n.Dispose();
		Directory.Delete(dir, true);
	}

	/// <summary>
	/// Builds a full path inside the test directory as a native wide string.
	/// </summary>
	char* P(string name) => n.Str(Path.Combine(dir, name));

	/// <summary>
	/// Sizes are in UTF-16 characters of two bytes each; the zeroed start means new string(b) stops
	/// at the first unwritten character.
	/// </summary>
	char* Buf(int chars) => (char*)n.Zeroed(chars * 2);

	[Fact]
	public void FilesAndFolders()
	{
		File.WriteAllText(Path.Combine(dir, "a"), "text");
		Assert.Equal(1, CopyFile(P("a"), P("b"), 1));
		Assert.Equal("text", File.ReadAllText(Path.Combine(dir, "b")));
		Assert.Equal(1, DeleteFile(P("b")));
		Assert.False(File.Exists(Path.Combine(dir, "b")));
		Assert.Equal(1, CreateDirectory(P("d"), null));
		Assert.True(Directory.Exists(Path.Combine(dir, "d")));
		string cwd = Directory.GetCurrentDirectory();
		char* b = Buf(1024);
		Assert.Equal((uint)cwd.Length, GetCurrentDirectory(1024, b));
		Assert.Equal(cwd, new string(b));
		// The first three 8-byte slots are set to -1 so the test can see construction zero them.
		long* s = (long*)n.Zeroed(304);
		s[0] = s[1] = s[2] = -1;
		CFileStatus_Construct((CFileStatus*)s);
		Assert.Equal(new long[] { 0, 0, 0 }, new[] { s[0], s[1], s[2] });
		long from = 0x1122334455667788, to = 0;
		FileTimeSpanCopy((CFileTimeSpan*)&to, (CFileTimeSpan*)&from);
		Assert.Equal(from, to);
		// The pointer planted 28 bytes into the dialog's OFN structure is what GetStartPosition
		// must hand back.
		var dialog = (CFileDialog*)n.Zeroed(256);
		*(char**)((byte*)Mfc.CFileDialog_GetOFN(dialog) + 28) = b;
		Assert.True(FileDialogGetStartPosition(dialog) == b);
	}

	[Fact]
	public void FileCallsFailWithWin32Errors()
	{
		File.WriteAllText(Path.Combine(dir, "a"), "new");
		File.WriteAllText(Path.Combine(dir, "b"), "old");
		// 80 is ERROR_FILE_EXISTS: with the fail-if-exists flag at 1 the copy refuses and b keeps
		// its text; with the flag at 0 it overwrites.
		Assert.Equal(0, CopyFile(P("a"), P("b"), 1));
		Assert.Equal(80u, GetLastError());
		Assert.Equal("old", File.ReadAllText(Path.Combine(dir, "b")));
		Assert.Equal(1, CopyFile(P("a"), P("b"), 0));
		Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "b")));
		Assert.Equal(0, CopyFile(P("x"), P("c"), 0));
		Assert.Equal(2u, GetLastError());
		Assert.Equal(0, DeleteFile(P("x")));
		Assert.Equal(2u, GetLastError());
		// 183 is ERROR_ALREADY_EXISTS, because a is already a file; a missing parent gives
		// ERROR_PATH_NOT_FOUND, 3.
		Assert.Equal(0, CreateDirectory(P("a"), null));
		Assert.Equal(183u, GetLastError());
		Assert.Equal(0, CreateDirectory(P("x/y"), null));
		Assert.Equal(3u, GetLastError());
		// A buffer one character short makes the call return the size it needs, terminator
		// included.
		uint need = (uint)Directory.GetCurrentDirectory().Length + 1;
		Assert.Equal(need, GetCurrentDirectory(need - 1, Buf(1)));
	}

	[Fact]
	public void IniSettingsAreRead()
	{
		// The header and key differ in case and padding from the lookups, and Other also holds
		// Name and Count, so a match proves a trimmed, case-insensitive lookup within the right
		// section.
		File.WriteAllText(Path.Combine(dir, "s.ini"), "[Other]\nName=no\nCount=7\n [ Main ] \n  NAME = Value one  \nCount=-42x\n");
		char* ini = P("s.ini"), main = n.Str("main"), b = Buf(16);
		Assert.Equal(9u, GetPrivateProfileString(main, n.Str("name"), n.Str("def"), b, 16, ini));
		Assert.Equal("Value one", new string(b));
		// With room for 5 characters, Value one is cut to 4 plus the terminator, and 4 is
		// returned.
		Assert.Equal(4u, GetPrivateProfileString(main, n.Str("name"), null, b, 5, ini));
		Assert.Equal("Valu", new string(b));
		// Parsing stops at the x, so -42 comes back as an unsigned value.
		Assert.Equal(unchecked((uint)-42), GetPrivateProfileInt(main, n.Str("count"), 5, ini));
		// A missing key, section or file each falls back to the defaults: def (3 characters) and
		// 5.
		foreach (var (app, key, file) in new[] { ("Main", "None", "s.ini"), ("None", "Name", "s.ini"), ("Main", "Name", "none.ini") })
		{
			Assert.Equal(3u, GetPrivateProfileString(n.Str(app), n.Str(key), n.Str("def"), b, 16, P(file)));
			Assert.Equal("def", new string(b));
			Assert.Equal(5u, GetPrivateProfileInt(n.Str(app), n.Str(key), 5, P(file)));
		}
	}

	[Fact]
	public void MessageTextAndTime()
	{
		char* b = Buf(256);
		string text = new System.ComponentModel.Win32Exception(2).Message + "\r\n";
		// 0x1000 asks for system message text; the count excludes the terminator, and a
		// 3-character buffer is too small, so that call gives 0.
		Assert.Equal((uint)text.Length, FormatMessage(0x1000, null, 2, 0, b, 256, null));
		Assert.Equal(text, new string(b));
		Assert.Equal(0u, FormatMessage(0x1000, null, 2, 0, b, 3, null));
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), t = 0, c = 0;
		Assert.Equal(Time64(&t), t);
		Assert.InRange(t - now, 0, 2);
		Assert.InRange(GetTime64(null) - now, 0, 2);
		CTime_GetCurrentTime((ATL.CTime*)&c);
		Assert.InRange(c - now, 0, 2);
		tm* l = LocalTime64(&t);
		DateTime d = DateTimeOffset.FromUnixTimeSeconds(t).LocalDateTime;
		// C's tm counts years from 1900 and months and day of year from zero, so the .NET fields
		// are shifted to match.
		Assert.Equal(new[] { d.Year - 1900, d.Month - 1, d.Day, d.DayOfYear - 1, d.Hour, d.Minute, d.Second }, new[] { l->tm_year, l->tm_mon, l->tm_mday, l->tm_yday, l->tm_hour, l->tm_min, l->tm_sec });
	}

	// The worker waits on the redirector's event (+8), then runs the routine the test keeps just past it (+36).
	static uint Worker(void* r)
	{
		WaitForSingleObject(*(int*)((byte*)r + 8), 0xFFFFFFFF);
		((delegate*<CRedirector*, void>)*(IntPtr*)((byte*)r + 36))((CRedirector*)r);
		return 0;
	}

	static void Nothing(CRedirector* r) { }

	static void Sleeps(CRedirector* r) => Sleep(0xFFFFFFFF);

	CRedirector* Start(delegate*<CRedirector*, void> then, out Thread thread)
	{
		// Thread handle at +4, a manual-reset unsignalled event at +8, thread id at +12, routine
		// at +36.
		byte* r = n.Zeroed(40);
		*(IntPtr*)(r + 36) = (IntPtr)then;
		*(int*)(r + 8) = (int)CreateEventW(null, 1, 0, null);
		*(int*)(r + 4) = (int)CreateThread(null, 0, &Worker, r, 0, (uint*)(r + 12));
		thread = Handles.Get<Thread>(*(int*)(r + 4));
		return (CRedirector*)r;
	}

	[Fact]
	public void RedirectorClosesOnce()
	{
		var r = Start(&Nothing, out Thread thread);
		int* f = (int*)r;
		CreatePipe((void**)(f + 6), (void**)(f + 7), null, 0);
		f[8] = (int)CreateProcessW(null, n.Str("sleep 30"));
		var child = Process.GetProcessById(Handles.Get<Process>(f[8]).Id);
		int[] handles = { f[1], f[2], f[6], f[7], f[8] };
		// 258 is WAIT_TIMEOUT: the sleep 30 child is still running after 10 ms.
		Assert.Equal(258, RedirectorWait(r, 10));
		RedirWriteError((CMyRedir*)r, (sbyte*)n.Zeroed(1));
		RedirectorClose(r);
		Assert.False(thread.IsAlive);
		Assert.True(child.WaitForExit(2000));
		Assert.Equal(new int[9], new[] { f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7], f[8] });
		// Each saved handle is already closed, so closing it again fails with
		// ERROR_INVALID_HANDLE, 6.
		foreach (int h in handles)
		{
			Assert.Equal(0, CloseHandle((uint)h));
			Assert.Equal(6u, GetLastError());
		}
		// A second close has nothing left to release, and a wait on the zeroed handle fails with
		// WAIT_FAILED.
		RedirectorClose(r);
		Assert.Equal(0xFFFFFFFF, (uint)RedirectorWait(r, 0));
		Assert.Equal(6u, GetLastError());
	}

	[Fact]
	public void RedirectorClosedByItsWorkerSkipsTheWait()
	{
		// The worker calls close on its own block, so the close must not wait on its own thread;
		// the join shows it returns.
		var r = Start(&RedirectorClose, out Thread thread);
		SetEvent(*(int*)((byte*)r + 8));
		Assert.True(thread.Join(2000));
		Assert.Equal(0, *(int*)((byte*)r + 4) | *(int*)((byte*)r + 8) | *(int*)((byte*)r + 12));
	}

	[Fact]
	public void RedirectorTerminatesAWorkerThatDoesNotEnd()
	{
		// The worker never wakes, so only a forced end lets the join succeed and the thread handle
		// clear.
		var r = Start(&Sleeps, out Thread thread);
		RedirectorClose(r);
		Assert.True(thread.Join(1000));
		Assert.Equal(0, *(int*)((byte*)r + 4));
	}
}
