/*
 * Declares the P/Invoke bindings into the native "mprotocol" library: bit and date helpers,
 * module-wide calls for start, version and device enumeration, and per-session calls that take the
 * handle from MnpOpen. Strings and buffers cross as raw SByte* and Byte* pointers, so each caller
 * must pin or marshal the data itself and keep it valid for the whole call. Results are UInt32
 * status codes, where 0 means success in the tests and 0x8000000x values report errors. The module
 * is started with MnpInit before readers are opened, and MnpExit ends it.
 */
using System;
using System.Runtime.InteropServices;


namespace MProtocol
{
    /// <summary>
    /// The entry points of the reader maker's native module.
    /// </summary>
    internal static unsafe class Module1
    {
        [DllImport("mprotocol")] public static extern UInt32 MpuAND(UInt32 a, UInt32 b);
        [DllImport("mprotocol")] public static extern UInt32 MpuOR(UInt32 a, UInt32 b);
        [DllImport("mprotocol")] public static extern UInt32 MpuXOR(UInt32 a, UInt32 b);
        [DllImport("mprotocol")] public static extern UInt32 MpuSHL(UInt32 v, Int32 n);
        [DllImport("mprotocol")] public static extern UInt32 MpuSHR(UInt32 v, Int32 n);
        [DllImport("mprotocol")] public static extern UInt32 MpuSetBit(UInt32 v, Int32 n);
        [DllImport("mprotocol")] public static extern UInt32 MpuDelBit(UInt32 v, Int32 n);
        [DllImport("mprotocol")] public static extern UInt32 MpuGetBit(UInt32 v, Int32 n);
        /// <summary>
        /// The result is marshalled as one byte; without U1 the default four-byte BOOL marshalling
        /// would also read three bytes the native side does not set.
        /// </summary>
        [DllImport("mprotocol")] [return: MarshalAs(UnmanagedType.U1)]
        public static extern Boolean MpuTstBit(UInt32 v, Int32 n);
        /// <summary>
        /// In the tests Mask(14, 4) gives 0xC000: of the four bits starting at 14, only bits 14 and
        /// 15 fit in the 16-bit result.
        /// </summary>
        [DllImport("mprotocol")] public static extern UInt16 MpuMask(Int32 o, Int32 s);
        [DllImport("mprotocol")] public static extern UInt32 MpuEncodeDate(UInt32 d, UInt32 m, UInt32 y);
        [DllImport("mprotocol")] public static extern UInt32 MpuSystemDate();

        [DllImport("mprotocol")] public static extern UInt32 MnpAbout();
        /// <summary>
        /// The name arrives as a raw SByte pointer, so the caller converts it to bytes and keeps
        /// them pinned during the call.
        /// </summary>
        [DllImport("mprotocol")] public static extern UInt32 MnpInit(SByte* pNam);
        [DllImport("mprotocol")] public static extern UInt32 MnpExit();
        [DllImport("mprotocol")] public static extern UInt32 MnpGetID101(UInt32 nDev);
        /// <summary>
        /// The tests show that a reader's serial number, given as text, maps to its index (1 for
        /// the second reader), while an unknown string gives UInt32.MaxValue.
        /// </summary>
        [DllImport("mprotocol")] public static extern UInt32 MnpGetIndx(SByte* pStr);
        [DllImport("mprotocol")] public static extern UInt32 MpcComChk(UInt32 nCom);
        [DllImport("mprotocol")] public static extern UInt32 MpcUsbDev();
        [DllImport("mprotocol")] public static extern UInt32 MpcHidDev();
        /// <summary>
        /// For an index past the last reader the tests get 0 rather than an error.
        /// </summary>
        [DllImport("mprotocol")] public static extern UInt32 MpcUsbSnr(UInt32 nDev);

        /// <summary>
        /// The handle returned through nHnd is the first argument of every session call below.
        /// </summary>
        [DllImport("mprotocol")] public static extern UInt32 MnpOpen(UInt32 nDev, out UInt32 nHnd);
        [DllImport("mprotocol")] public static extern UInt32 MnpClose(UInt32 nHnd);
        [DllImport("mprotocol")] public static extern UInt32 MnpFlush(UInt32 nHnd);
        [DllImport("mprotocol")] public static extern UInt32 MnpWaitAck(UInt32 nHnd, UInt32 nSec);
        [DllImport("mprotocol")] public static extern UInt32 MnpReaderState(UInt32 nHnd, Byte cLed);
        [DllImport("mprotocol")] public static extern UInt32 MnpDisplay(UInt32 nHnd, Byte cAtr, Int32 nLin, SByte* pTxt);

        /// <summary>
        /// wUse is 16-bit, so no file size can exceed 65535; in the tests 801 is already refused
        /// with 0x80000002.
        /// </summary>
        [DllImport("mprotocol")] public static extern UInt32 MnsSetFileSize(UInt32 nHnd, UInt16 wUse);
        [DllImport("mprotocol")] public static extern UInt32 MnsSetBlockAttr(UInt32 nHnd, UInt32 nNum, Byte cTyp, Byte cAtr);
        [DllImport("mprotocol")] public static extern UInt32 MnsWriteField(UInt32 nHnd, UInt32 nTyp, UInt32 nNum,
                                                                           UInt32 nOfs, UInt32 nSiz, UInt32 nVal);
        /// <summary>
        /// nMax is the buffer's capacity and nSiz receives the length actually read; the delegate
        /// is called during the read, and the marshaller keeps it alive only until the call
        /// returns.
        /// </summary>
        [DllImport("mprotocol")] public static extern UInt32 MnsReadFile(UInt32 nHnd, Byte* pImg, UInt32 nMax,
                                                                         out UInt32 nSiz, Mpr.cbProg pProg);
        [DllImport("mprotocol")] public static extern UInt32 MnsWriteFile(UInt32 nHnd, Byte* pImg, Int32 nSiz,
                                                                          Mpr.cbProg pProg);
    }
}
