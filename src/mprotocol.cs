/*
 * Exposes the functions of Module1 through two classes that return each call's result without
 * checking or changing it. Mpu offers static bit and date helpers. Mpr keeps one handle per
 * instance. The constructor sets it to UInt32.MaxValue, and Open stores the value Module1.MnpOpen
 * writes back. Most other instance methods pass that handle as their first argument, so calls made
 * before Open send UInt32.MaxValue. Static Mpr members need no handle, and strings are copied into
 * ANSI unmanaged memory that lasts only for the call.
 */
using System;
using System.Runtime.InteropServices;


namespace MProtocol
{
    /// <summary>
    /// Static pass-throughs: each method hands its arguments unchanged to the Module1 function of
    /// the same suffix, with no range check on bit numbers or shift counts.
    /// </summary>
    public class Mpu
    {
        public static UInt32 AND(UInt32 a, UInt32 b)
        {
            UInt32 r;
            r = Module1.MpuAND(a, b);
            return r;
        }
        

        public static UInt32 OR(UInt32 a, UInt32 b)
        {
            UInt32 r;
            r = Module1.MpuOR(a, b);
            return r;
        }
        

        public static UInt32 XOR(UInt32 a, UInt32 b)
        {
            UInt32 r;
            r = Module1.MpuXOR(a, b);
            return r;
        }
        

        public static UInt32 SHL(UInt32 v, Int32 n)
        {
            UInt32 r;
            r = Module1.MpuSHL(v, n);
            return r;
        }
        

        public static UInt32 SHR(UInt32 v, Int32 n)
        {
            UInt32 r;
            r = Module1.MpuSHR(v, n);
            return r;
        }
        

        public static UInt32 SetBit(UInt32 v, Int32 n)
        {
            UInt32 r;
            r = Module1.MpuSetBit(v, n);
            return r;
        }
        

        public static UInt32 DelBit(UInt32 v, Int32 n)
        {
            UInt32 r;
            r = Module1.MpuDelBit(v, n);
            return r;
        }
        

        public static UInt32 GetBit(UInt32 v, Int32 n)
        {
            UInt32 r;
            r = Module1.MpuGetBit(v, n);
            return r;
        }
        

        [return: MarshalAs(UnmanagedType.U1)]
        public static Boolean TstBit(UInt32 v, Int32 n)
        {
            Boolean r;
            r = Module1.MpuTstBit(v, n);
            return r;
        }
        

        /// <summary>
        /// Unlike the other helpers, Mask narrows to a 16-bit result from two Int32 arguments.
        /// </summary>
        public static UInt16 Mask(Int32 o, Int32 s)
        {
            UInt16 r;
            r = Module1.MpuMask(o, s);
            return r;
        }
        

        public static UInt32 EncodeDate(UInt32 d, UInt32 m, UInt32 y)
        {
            UInt32 r;
            r = Module1.MpuEncodeDate(d, m, y);
            return r;
        }
        

        public static UInt32 SystemDate()
        {
            UInt32 r;
            r = Module1.MpuSystemDate();
            return r;
        }
        


    }


    public partial class Mpr
    {
        private static GCHandle m_gcIni = new GCHandle();

        [StructLayout(LayoutKind.Sequential)]
        public partial class Blk
        {
            /// <summary>
            /// Sequential layout with inline fixed arrays makes the marshalled form a 2-byte header
            /// followed by an 8-byte block, 10 bytes in all, the same size as Map's array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            Byte[] aHdr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Byte[] aBlk;

            /// <summary>
            /// Deep copy, so the new Blk shares no arrays with blk. CopyTo throws if blk's arrays
            /// are null or longer than 2 and 8 bytes. A shorter source leaves the remaining bytes
            /// zero.
            /// </summary>
            public Blk(Blk blk)
            {
                aHdr = new Byte[2];
                aBlk = new Byte[8];
                blk.aHdr.CopyTo(aHdr, 0);
                blk.aBlk.CopyTo(aBlk, 0);
            }

            /// <summary>
            /// Reads from pImg advanced by nOfs bytes. nOfs is not range-checked here, so the
            /// caller must make sure that memory is valid for Make.
            /// </summary>
            internal unsafe Blk(Byte* pImg, Int32 nOfs)
            {
                Make(pImg + nOfs);
            }

        }

        [StructLayout(LayoutKind.Sequential)]
        public partial class Map
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            Byte[] aMap;

            /// <summary>
            /// Same pointer-plus-offset rule as Blk: pBuf plus nOfs must point at valid memory when
            /// Make runs.
            /// </summary>
            internal unsafe Map(Byte* pBuf, Int32 nOfs)
            {
                Make(pBuf + nOfs);
            }
        }

        /// <summary>
        /// Connection handle. UInt32.MaxValue marks an instance that Open has not yet filled.
        /// </summary>
        private UInt32 nHnd;
        private UInt64 nFlg;


        public Mpr()
        {
            nHnd = UInt32.MaxValue;
        }

        public UInt32 WriteField(UInt32 nTyp, UInt32 nNum,
                                 UInt32 nOfs, UInt32 nSiz, UInt32 nVal)
        {
            UInt32 r;
            r = Module1.MnsWriteField(nHnd, nTyp, nNum, nOfs, nSiz, nVal);
            return r;
        }


        public UInt32 SetBlockAttr(UInt32 nNum, Byte cTyp, Byte cAtr)
        {
            UInt32 r;
            r = Module1.MnsSetBlockAttr(nHnd, nNum, cTyp, cAtr);
            return r;
        }


        public UInt32 SetFileSize(UInt16 wUse)
        {
            UInt32 r;
            r = Module1.MnsSetFileSize(nHnd, wUse);
            return r;
        }

        /// <summary>
        /// Supplies DefProg as the callback, so callers that do not need one can use the shorter
        /// overloads.
        /// </summary>
        public UInt32 ReadFile(Byte[] aImg, out UInt32 nSiz)
        {
            UInt32 r;
            r = ReadFile(aImg, out nSiz, DefProg);
            return r;
        }


        public UInt32 ReadFile(out Byte[] aImg)
        {
            UInt32 r;
            r = ReadFile(out aImg, DefProg);
            return r;
        }


        public UInt32 WriteFile(Byte[] aImg, Int32 nSiz)
        {            
            UInt32 r;
            r = WriteFile(aImg, nSiz, DefProg);
            return r;
        }


        /// <summary>
        /// Default callback with the cbProg signature. It ignores position, maximum and object and
        /// always returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private Boolean DefProg(Int32 nPos, Int32 nMax, Int32 nObj)
        {
            return true;
        }

        internal UInt32 WaitAck(UInt32 nSec)
        {
            UInt32 r;
            r = Module1.MnpWaitAck(nHnd, nSec);
            return r;
        }


        public UInt32 Flush()
        {
            UInt32 r;
            
            r = Module1.MnpFlush(nHnd);
            
            return r;
        }
        
        
        public UInt32 ReaderState(UInt32 cLed)
        {
            UInt32 r;
            
            // The cast keeps only the low 8 bits of cLed, for example 0x1FF reaches Module1 as
            // 0xFF.
            r = Module1.MnpReaderState(nHnd, (Byte)cLed);
            
            return r;
        }

        
        public unsafe UInt32 Display(Byte cAtr, Int32 nLin, String sTxt)
        {
            SByte* pTxt;
            UInt32 r;

            // A null sTxt yields a zero pointer, and FreeHGlobal then does nothing. The ANSI copy
            // is freed right after MnpDisplay, so pTxt is valid only during that call.
            IntPtr pU = Marshal.StringToHGlobalAnsi(sTxt);
            pTxt = (SByte*)pU.ToPointer();
            r = Module1.MnpDisplay(nHnd, cAtr, nLin, pTxt);
            Marshal.FreeHGlobal(pU);

            return r;
        }
        


        //     globals
        //     ---------

        public static UInt32 About()
        {
            UInt32 r;
            
            r = Module1.MnpAbout();
            
            return r;
        }
        

        public static unsafe UInt32 Init()
        {
            UInt32 r;
            // Passes a null name pointer, the nameless form of the overload below.
            r = Module1.MnpInit(null);
            return r;
        }
        

        public static unsafe UInt32 Init(String sNam)
        {
            SByte* pNam;
            UInt32 r;

            // The ANSI copy of sNam exists only while MnpInit runs, then it is freed.
            IntPtr pU = Marshal.StringToHGlobalAnsi(sNam);
            pNam = (SByte*)pU.ToPointer();
            r = Module1.MnpInit(pNam);
            Marshal.FreeHGlobal(pU);

            return r;
        }
        

        public static UInt32 Exit()
        {
            UInt32 r;
            
            r = Module1.MnpExit();
            
            return r;
        }


        /// <summary>
        /// The Boolean is marshalled as one byte when this delegate is invoked from unmanaged code.
        /// </summary>
        public delegate void cbDevc([MarshalAs(UnmanagedType.U1)] Boolean bNew, Int32 nDev);


        public static UInt32 GetID101(UInt32 nDev)
        {
            UInt32 r;
            r = Module1.MnpGetID101(nDev);
            return r;
        }
        

        public static unsafe UInt32 GetIndx(String sStr)
        {
            SByte* pStr;
            UInt32 r;

            // Same copy-call-free pattern as Init: the string pointer is released as soon as
            // MnpGetIndx returns.
            IntPtr pU = Marshal.StringToHGlobalAnsi(sStr);
            pStr = (SByte*)pU.ToPointer();
            r = Module1.MnpGetIndx(pStr);
            Marshal.FreeHGlobal(pU);

            return r;
        }
        
        //     method
        //     --------

        public UInt32 Open(UInt32 nDev)
        {
            UInt32 r;
            // The out argument writes the field directly, so nHnd is replaced even when r reports
            // a failure.
            r = Module1.MnpOpen(nDev, out nHnd);
            return r;
        }


        public UInt32 Close()
        {
            UInt32 r;
            
            // Close leaves nHnd unchanged, so later instance calls still pass the old handle until
            // Open is called again.
            r = Module1.MnpClose(nHnd);
            
            return r;
        }
        

        //     additional
        //     ------------

        [return: MarshalAs(UnmanagedType.U1)]
        public static Boolean ComChk(UInt32 nCom)
        {
            Boolean r;
            // Any nonzero result maps to true, so 1 and 0xFFFFFFFF both give true and only 0 gives
            // false.
            UInt32 n = Module1.MpcComChk(nCom);
            r = n != 0;
            return r;
        }



        public static UInt32 UsbDev()
        {
            UInt32 r;
            r = Module1.MpcUsbDev();
            return r;
        }
        

        public static UInt32 HidDev()
        {
            UInt32 r;
            r = Module1.MpcHidDev();
            return r;
        }

        

        public static UInt32 UsbSnr(UInt32 nDev)
        {
            UInt32 r;
            r = Module1.MpcUsbSnr(nDev);
            return r;
        }
        

        /// <summary>
        /// The return value is marshalled as one byte for unmanaged callers. The parameters match
        /// DefProg, which serves as the default implementation.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public delegate Boolean cbProg(Int32 nPos, Int32 nMax, Int32 nObj);
    }
}
