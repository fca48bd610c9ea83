using System;
using System.Runtime.InteropServices;

namespace Torrimex.Obdatra.Applications.Sounder
{
	/// <summary>
	/// GDI calls BottomScope uses to keep its drawing surfaces in memory device contexts and to
	/// copy between them.
	/// </summary>
	public class Win32Support
	{
		/// <summary>Raster operation codes for BitBlt.</summary>
		public enum TernaryRasterOperations : uint
		{
			/// <summary>Copies the source rectangle directly to the destination rectangle.</summary>
			SRCCOPY = 0x00CC0020
		}

		[DllImport("gdi32.dll")]
		public static extern bool BitBlt(IntPtr hdc, int nXDest, int nYDest, int nWidth, int nHeight,
			IntPtr hdcSrc, int nXSrc, int nYSrc, TernaryRasterOperations dwRop);

		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);
	}
}
