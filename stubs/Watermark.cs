// Stand-in for the watermark run and its external engine, whose code is not in this program: a
// plain stand-in that lets the main window's handlers run. The engine only counts its runs; the
// run calls it, then posts the main window its end message (DelayedPostProc, on a thread).
global using static WatermarkEngine;
using System.Threading;

internal static unsafe class WatermarkEngine
{
	internal static int Runs;

	internal static int DoWatermark(void* job, int a, int b, int c)
	{
		Interlocked.Increment(ref Runs);
		return 0;
	}

	internal static void ProcessWatermark(CStarPdfWatermarkDlg* dialog)
	{
		DoWatermark(dialog, 0, 0, 0);
		CloseHandle((uint)CreateThread(null, 0, &Module1.DelayedPostProc, dialog, 0, null));
	}
}
