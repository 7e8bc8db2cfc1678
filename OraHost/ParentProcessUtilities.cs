/*
 * Finds the parent of a process. It reads the parent id from ntdll on Windows or from /proc
 * elsewhere, then looks that id up with Process.GetProcessById, returning null when no such
 * process is running. The public overloads start from the current process or from a process id.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace OraHost;

/// <summary>
/// Finds the process that started a process: on Windows from ntdll's basic process information,
/// elsewhere from /proc/&lt;pid&gt;/stat.
/// </summary>
internal static class ParentProcessUtilities
{
    /// <summary>
    /// Sequential layout keeps the fields in the native record's order, so
    /// InheritedFromUniqueProcessId lands on the parent id.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct ProcessBasicInformation
    {
        public IntPtr ExitStatus;
        public IntPtr PebBaseAddress;
        public IntPtr AffinityMask;
        public IntPtr BasePriority;
        public IntPtr UniqueProcessId;
        public IntPtr InheritedFromUniqueProcessId;
    }

    [DllImport("ntdll.dll")]
    private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass, ref ProcessBasicInformation processInformation, int processInformationLength, out int returnLength);

    public static Process? GetParentProcess()
    {
        return GetParentProcess(Process.GetCurrentProcess());
    }

    public static Process? GetParentProcess(int id)
    {
        return GetParentProcess(Process.GetProcessById(id));
    }

    private static Process? GetParentProcess(Process process)
    {
        var parentId = Environment.OSVersion.Platform == PlatformID.Win32NT
            ? GetWindowsParentId(process)
            : GetProcParentId(process.Id);
        // The parent may have exited already.
        try
        {
            return Process.GetProcessById(parentId);
        }
        catch (ArgumentException)
        {
            return null;
        }
    }

    private static int GetWindowsParentId(Process process)
    {
        var info = new ProcessBasicInformation();
        // Class 0 asks for the basic information record, and Marshal.SizeOf gives the buffer size
        // the native side fills.
        var status = NtQueryInformationProcess(process.Handle, 0, ref info, Marshal.SizeOf(info), out _);
        // Any nonzero status counts as failure and is raised with its hex code.
        if (status != 0)
        {
            throw new InvalidOperationException($"NtQueryInformationProcess failed: 0x{status:x8}");
        }
        return info.InheritedFromUniqueProcessId.ToInt32();
    }

    private static int GetProcParentId(int id)
    {
        // "pid (comm) state ppid ...": the name may hold spaces and ')', so fields are counted
        // after its last ')'.
        var stat = File.ReadAllText($"/proc/{id}/stat");
        // For example, "42 (my prog) S 7 42" becomes "S 7 42" after skipping ") ", so fields[1] is
        // "7".
        var fields = stat[(stat.LastIndexOf(')') + 2)..].Split(' ');
        return int.Parse(fields[1]);
    }
}
