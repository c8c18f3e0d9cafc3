// Stand-in for the engine: AlignedBuffer, a block of console memory (MEM1 or MEM2) that the save files are written
// from and read into. Here it is a plain byte array of the size asked.
using System;

namespace UnityEngine
{
    public class AlignedBuffer
    {
        public enum Memory
        {
            Mem1 = 0,
            Mem2 = 1
        }

        private readonly byte[] mData;

        public AlignedBuffer(int size, Memory memory, int alignment)
        {
            if (size < 0) throw new ArgumentOutOfRangeException("size");
            mData = new byte[size];
        }

        /// <summary>The buffer's size in bytes.</summary>
        public int Length
        {
            get { return mData.Length; }
        }

        /// <summary>Copies count bytes of src from srcOffset into the buffer at dstOffset.</summary>
        public void CopyFrom(byte[] src, int srcOffset, int dstOffset, int count)
        {
            Array.Copy(src, srcOffset, mData, dstOffset, count);
        }

        /// <summary>Copies the first count bytes of the buffer into dst at dstOffset.</summary>
        public void CopyTo(byte[] dst, int dstOffset, int count)
        {
            Array.Copy(mData, 0, dst, dstOffset, count);
        }
    }
}
