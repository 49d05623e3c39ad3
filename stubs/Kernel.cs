// Stand-in for kernel32 and advapi32: the handle table every stand-in shares, the last error,
// files, INI settings, message text, time, version, threads, events, processes and an in-memory
// registry. Files, folders, time, threads and processes are this machine's own.
global using static Kernel;
using System;

internal static unsafe class Kernel
{
	internal static uint GetLastError() => Handles.LastError;

	internal static int CopyFileW(char* existingFileName, char* newFileName, int failIfExists) => throw new NotImplementedException();
	internal static int DeleteFileW(char* fileName) => throw new NotImplementedException();
	internal static int CreateDirectoryW(char* pathName, _SECURITY_ATTRIBUTES* securityAttributes) => throw new NotImplementedException();
	internal static uint GetCurrentDirectoryW(uint bufferLength, char* buffer) => throw new NotImplementedException();
	internal static uint GetPrivateProfileStringW(char* appName, char* keyName, char* defaultValue, char* returnedString, uint size, char* fileName) => throw new NotImplementedException();
	internal static uint GetPrivateProfileIntW(char* appName, char* keyName, int defaultValue, char* fileName) => throw new NotImplementedException();
	internal static uint FormatMessageW(uint flags, void* source, uint messageId, uint languageId, char* buffer, uint size, sbyte** arguments) => throw new NotImplementedException();
	internal static long _time64(long* time) => throw new NotImplementedException();
	internal static tm* _localtime64(long* time) => throw new NotImplementedException();
	internal static uint GetVersion() => throw new NotImplementedException();
	internal static uint GetCurrentThreadId() => throw new NotImplementedException();
	internal static uint WaitForSingleObject(int handle, uint milliseconds) => throw new NotImplementedException();
	internal static int SetEvent(int handle) => throw new NotImplementedException();
	internal static int SetEvent(void* handle) => throw new NotImplementedException();
	internal static int CloseHandle(uint handle) => throw new NotImplementedException();
	internal static int TerminateThread(int handle, uint exitCode) => throw new NotImplementedException();
	internal static int TerminateProcess(uint handle, uint exitCode) => throw new NotImplementedException();
	internal static int RegQueryValueExW(HKEY__* key, char* valueName, uint* reserved, uint* type, byte* data, uint* dataSize) => throw new NotImplementedException();
	internal static int RegSetValueExW(HKEY__* key, char* valueName, uint reserved, uint type, byte* data, uint dataSize) => throw new NotImplementedException();
	internal static int RegDeleteValueW(HKEY__* key, char* valueName) => throw new NotImplementedException();
	internal static void Sleep(uint milliseconds) => throw new NotImplementedException();
	internal static ulong GetTickCount64() => throw new NotImplementedException();
}
