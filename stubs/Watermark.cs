// Stand-in for the watermark run and its external engine, whose code is not in this program: a
// plain stand-in that lets the main window's handlers run.
global using static WatermarkEngine;
using System;

internal static unsafe class WatermarkEngine
{
	internal static int DoWatermark(void* job, int a, int b, int c) => throw new NotImplementedException();
	internal static void gnu(CStarPdfWatermarkDlg* dialog) => throw new NotImplementedException();
}
