/*
 * Binds two siin4j.dll exports: one taking a message pointer, one taking a verbosity level plus
 * start and stop callback pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace lantavex
{
	public static class NativeLibrary
	{
		[DllImport("siin4j.dll", EntryPoint = "verbose_base")]
		public static extern int verbose_base(IntPtr msg);

		[DllImport("siin4j.dll", EntryPoint = "siin_start_service")]
		public static extern void siin_start_service(int verbosity, IntPtr onStart, IntPtr onStop);
	}
}
