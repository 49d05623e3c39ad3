using System;
using System.Runtime.InteropServices;
using Xunit;

// The stand-ins hold process-wide state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Native memory for the objects a test lays out, freed when the test ends.
internal sealed unsafe class Native : IDisposable
{
	private readonly System.Collections.Generic.List<IntPtr> blocks = new System.Collections.Generic.List<IntPtr>();

	public T* New<T>() where T : unmanaged => (T*)Zeroed(sizeof(T));

	public byte* Zeroed(int size)
	{
		IntPtr block = Marshal.AllocHGlobal(size);
		for (int i = 0; i < size; i++)
			((byte*)block)[i] = 0;
		blocks.Add(block);
		return (byte*)block;
	}

	public char* Str(string text)
	{
		IntPtr block = Marshal.StringToHGlobalUni(text);
		blocks.Add(block);
		return (char*)block;
	}

	public void Dispose()
	{
		foreach (IntPtr block in blocks)
			Marshal.FreeHGlobal(block);
	}
}
