/*
 * Adds file transfer to Mpr: byte arrays are pinned and passed with the session handle nHnd to the
 * native read and write calls. Blk and Map fill their own fields from a native memory block. The
 * out-array ReadFile allocates a full-size buffer, calls the pinned overload and trims the result.
 */
using System;
using System.Runtime.InteropServices;


namespace MProtocol
{
    public partial class Mpr
    {
        public partial class Blk
        {
            private unsafe void Make(Byte* p)
            {
                // Copies the bytes at p into this object's fields by its declared layout, so p
                // must point at least Marshal.SizeOf of this class's bytes.
                Marshal.PtrToStructure(new IntPtr(p), this);
            }
        }


        public partial class Map
        {
            private unsafe void Make(Byte* p)
            {
                Marshal.PtrToStructure(new IntPtr(p), this);
            }
        }


        public unsafe UInt32 ReadFile(Byte[] aImg, out UInt32 nSiz, cbProg pProg)
        {
            UInt32 r;
            // Pinning stops the collector from moving aImg while native code writes into it; the
            // pointer is valid only inside this block, and for an empty array it is null.
            fixed (Byte* pImg = aImg)
            {
                // Passing aImg.Length as the capacity bounds how much the native side may write.
                r = Module1.MnsReadFile(nHnd, pImg, (UInt32)aImg.Length, out nSiz, pProg);
            }
            return r;
        }


        /// <summary>
        /// Reads into a buffer of the largest size that SetFileSize can set, and hands back the
        /// file cut to its size.
        /// </summary>
        public UInt32 ReadFile(out Byte[] aImg, cbProg pProg)
        {
            // 65535 bytes is the largest size the 16-bit wUse of MnsSetFileSize can express.
            Byte[] aBuf = new Byte[UInt16.MaxValue];
            UInt32 nSiz;
            UInt32 r = ReadFile(aBuf, out nSiz, pProg);
            aImg = new Byte[nSiz];
            Array.Copy(aBuf, aImg, nSiz);
            return r;
        }


        public unsafe UInt32 WriteFile(Byte[] aImg, Int32 nSiz, cbProg pProg)
        {
            UInt32 r;
            fixed (Byte* pImg = aImg)
            {
                r = Module1.MnsWriteFile(nHnd, pImg, nSiz, pProg);
            }
            return r;
        }
    }
}
