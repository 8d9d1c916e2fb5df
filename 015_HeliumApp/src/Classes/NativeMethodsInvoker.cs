/*
 * Forces a full garbage collection, finalizers included, then asks Windows to trim the process
 * working set.
 */
using System;
using System.Diagnostics;

namespace Helium.App.Classes
{
  public static class NativeMethodsInvoker
  {
    public static void TrimWorkingSet()
    {
      GC.Collect();
      GC.WaitForPendingFinalizers();
      GC.Collect();
      NativeMethods.SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, new IntPtr(-1), new IntPtr(-1));
    }
  }
}
