/*
 * Stand-in for the CPU identification library (CpuClr): GetName returns the processor name that
 * Windows records for the first processor, or an empty string where there is none.
 */
using Microsoft.Win32;

namespace CpuClr
{
    public class CpuId
    {
        public string GetName()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
            {
                return (key?.GetValue("ProcessorNameString") as string)?.Trim() ?? string.Empty;
            }
        }
    }
}
