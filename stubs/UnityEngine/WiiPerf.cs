// Stand-in for the engine: WiiPerf, the console's memory counters. MEM1 stands for the scripts' heap (the GC's
// count) and MEM2 for the process's memory; the largest free blocks are the fields below, roomy by default.
using System;

namespace UnityEngine
{
    public static class WiiPerf
    {
        public static int dumpGCAllocationStacktrace;
        public static bool logObjectLifetime;

        /// <summary>What GetLargestFreeBlock(1) reports, in bytes.</summary>
        public static uint Mem1LargestFreeBlock = 8u * 1024 * 1024;
        /// <summary>What GetLargestFreeBlock(2) reports, in bytes.</summary>
        public static uint Mem2LargestFreeBlock = 32u * 1024 * 1024;

        private static uint Clamp(long bytes)
        {
            return bytes < 0 ? 0u : bytes > uint.MaxValue ? uint.MaxValue : (uint)bytes;
        }

        /// <summary>The largest free block of MEM1 (1) or MEM2 (2), in bytes.</summary>
        public static uint GetLargestFreeBlock(int memory)
        {
            return memory == 1 ? Mem1LargestFreeBlock : Mem2LargestFreeBlock;
        }

        public static uint Memory1Allocated()
        {
            return Clamp(GC.GetTotalMemory(false));
        }

        public static uint Memory2Allocated()
        {
            try
            {
                using (System.Diagnostics.Process self = System.Diagnostics.Process.GetCurrentProcess())
                {
                    return Clamp(self.WorkingSet64);
                }
            }
            catch (Exception)
            {
                return 0u;
            }
        }

        public static void WriteMemoryAllocationInfo()
        {
            Debug.Log("WiiPerf: MEM1 allocated " + Memory1Allocated() + ", largest free " + Mem1LargestFreeBlock
                + "; MEM2 allocated " + Memory2Allocated() + ", largest free " + Mem2LargestFreeBlock);
        }
    }
}
