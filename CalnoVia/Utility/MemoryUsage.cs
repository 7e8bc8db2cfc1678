/*
 * Measures the process's virtual memory and working set in kilobytes around a piece of work. The
 * constructor or Reset takes the before snapshot; CollectAndMeasure forces garbage collection and
 * takes the after snapshot; Log does that and writes before, after and growth.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace CalnoVia.Utility;

/// <summary>
/// Class to assit in profiling memory usage for performance measurement.
/// Collects before and after memory, and logs difference and usage.
/// </summary>
public sealed class MemoryUsage
{
   private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!);
   private Process? currentProcess;

   public long VirtualMemoryBefore { get; private set; }

   public long VirtualMemoryAfter { get; private set; }

   public long WorkingSetBefore { get; private set; }

   public long WorkingSetAfter { get; private set; }

   public MemoryUsage()
   {
      Reset();
   }

   [MemberNotNull(nameof(currentProcess))]
   public void Reset()
   {
      currentProcess = Process.GetCurrentProcess();
      // Integer division by 1024 truncates bytes to kilobytes, e.g. 1,500,000 bytes gives 1464 KB.
      VirtualMemoryBefore = (currentProcess.VirtualMemorySize64 / 1024);
      VirtualMemoryAfter = 0;
      WorkingSetBefore = (currentProcess.WorkingSet64 / 1024);
      WorkingSetAfter = 0;
   }

   public void CollectAndMeasure()
   {
      // Collecting again after finalizers run also reclaims objects those finalizers released.
      GC.Collect();
      GC.WaitForPendingFinalizers();
      GC.Collect();

      // Refresh is needed because Process caches property values after the first read.
      currentProcess!.Refresh();
      VirtualMemoryAfter = (currentProcess.VirtualMemorySize64 / 1024);
      WorkingSetAfter = (currentProcess.WorkingSet64 / 1024);
   }

   public void Log()
   {
      // Each call retakes the after values, while the before values hold until Reset.
      CollectAndMeasure();

      log.Info($"Before VM={VirtualMemoryBefore:d} WS={WorkingSetBefore:d} (KB)");
      log.Info($"After  VM={VirtualMemoryAfter:d} WS={WorkingSetAfter:d} (KB)");
      log.Info($"Growth VM={(VirtualMemoryAfter - VirtualMemoryBefore):d} WS={(WorkingSetAfter - WorkingSetBefore):d} (KB)");
   }
}
