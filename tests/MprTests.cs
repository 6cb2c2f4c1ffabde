/*
 * xUnit tests that run the wrapper against a setup with two USB readers, no HID reader, and a
 * carrier on reader 1. They check the bit and date helpers, module start and reader enumeration,
 * session status codes, and writing, typing and reading a file. Parallel runs are disabled, so the
 * tests, which share the native module and its readers, run one at a time.
 */
using System;
using MProtocol;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]


namespace MProtocol.Tests
{
    public class MprTests
    {
        [Fact]
        public void BitAndDateHelpers()
        {
            Assert.Equal(0x0Cu, Mpu.AND(0x0Cu, 0x3Cu));
            Assert.Equal(0x3Du, Mpu.OR(0x0Cu, 0x31u));
            Assert.Equal(0x30u, Mpu.XOR(0x0Cu, 0x3Cu));
            Assert.Equal(0x80000000u, Mpu.SHL(1u, 31));
            Assert.Equal(0x1u, Mpu.SHR(0x80000000u, 31));
            Assert.Equal(0x11u, Mpu.SetBit(0x01u, 4));
            Assert.Equal(0x01u, Mpu.DelBit(0x11u, 4));
            Assert.Equal(1u, Mpu.GetBit(0x10u, 4));
            Assert.True(Mpu.TstBit(0x10u, 4));
            Assert.False(Mpu.TstBit(0x10u, 3));
            // The four-bit mask starting at bit 14 keeps only bits 14 and 15 within 16 bits,
            // giving 0xC000.
            Assert.Equal((UInt16)0xC000, Mpu.Mask(14, 4));
            DateTime dNow = DateTime.Now;
            Assert.Equal(Mpu.EncodeDate((UInt32)dNow.Day, (UInt32)dNow.Month, (UInt32)dNow.Year), Mpu.SystemDate());
        }


        [Fact]
        public void StartAndFindReaders()
        {
            Assert.Equal(0u, Mpr.Init("tests"));
            Assert.Equal(0u, Mpr.Init());
            Assert.Equal(0x0100u, Mpr.About());
            Assert.Equal(2u, Mpr.UsbDev());
            Assert.Equal(0u, Mpr.HidDev());
            Assert.NotEqual(Mpr.UsbSnr(0), Mpr.UsbSnr(1));
            Assert.NotEqual(Mpr.GetID101(0), Mpr.GetID101(1));
            // Index 2 is one past the two readers, so serial and ID both come back as 0.
            Assert.Equal(0u, Mpr.UsbSnr(2));
            Assert.Equal(0u, Mpr.GetID101(2));
            Assert.Equal(1u, Mpr.GetIndx(Mpr.UsbSnr(1).ToString()));
            Assert.Equal(UInt32.MaxValue, Mpr.GetIndx(""));
            Assert.False(Mpr.ComChk(0));
            // The expected value follows whether /dev/ttyS0 exists, so COM1 is checked against
            // that device, while COM0 is never present.
            Assert.Equal(System.IO.File.Exists("/dev/ttyS0"), Mpr.ComChk(1));
            Assert.Equal(0u, Mpr.Exit());
        }


        [Fact]
        public void ReaderSession()
        {
            Mpr pRdr = new Mpr();
            // 0x80000001 is the status for a call without an open session; it appears again after
            // Close and for Open on a reader that does not exist.
            Assert.Equal(0x80000001u, pRdr.Display(0, 1, "before open"));
            Assert.Equal(0u, pRdr.Open(0));
            Assert.Equal(0u, pRdr.Display(0x01, 1, "Grüße"));
            Assert.Equal(0x80000002u, pRdr.Display(0, 9, "line 9"));
            // A mask wider than a byte comes back cut to its low byte, 0x1FF giving 0xFF.
            Assert.Equal(0xFFu, pRdr.ReaderState(0x1FF));
            Assert.Equal(0u, pRdr.Flush());
            Assert.Equal(0u, pRdr.Close());
            Assert.Equal(0x80000001u, pRdr.Close());
            Assert.Equal(0x80000001u, pRdr.Open(5));
        }


        [Fact]
        public void FileOnCarrier()
        {
            Mpr pRdr = new Mpr();
            Assert.Equal(0u, pRdr.Open(1));
            Byte[] aImg = new Byte[25];
            for (Int32 i = 0; i < aImg.Length; i++)
                aImg[i] = (Byte)(0x40 + i);
            Assert.Equal(0u, pRdr.WriteFile(aImg, aImg.Length));
            Assert.Equal(0u, pRdr.SetBlockAttr(1, 0x21, 0x05));
            Assert.Equal(0u, pRdr.WriteField(0x21, 1, 4, 8, 0xAB));
            // Block 1 now has type 0x21, so a field write that names type 0x22 is refused with
            // 0x80000002.
            Assert.Equal(0x80000002u, pRdr.WriteField(0x22, 1, 4, 8, 0xAB));

            Int32 nCnt = 0;
            Byte[] aOut;
            Assert.Equal(0u, pRdr.ReadFile(out aOut, (nPos, nMax, nObj) => { nCnt++; return true; }));
            Assert.Equal(3, nCnt);
            // Bytes 10 to 19 begin with 0x21 and 0x05, the type and attribute just set on block 1,
            // followed by data written earlier.
            Assert.Equal(new Byte[] { 0x21, 0x05, 0xBC, 0x4A, 0x4E, 0x4F, 0x50, 0x51, 0x52, 0x53 }, aOut[10..20]);
            // A progress callback that returns false cancels the read with 0x80000003.
            Assert.Equal(0x80000003u, pRdr.ReadFile(out aOut, (nPos, nMax, nObj) => false));

            UInt32 nSiz;
            Assert.Equal(0u, pRdr.SetFileSize(10));
            Assert.Equal(0u, pRdr.ReadFile(new Byte[800], out nSiz));
            Assert.Equal(10u, nSiz);
            // After a size of 10 is accepted and read back as 10 bytes, a size of 801 is refused
            // with 0x80000002.
            Assert.Equal(0x80000002u, pRdr.SetFileSize(801));
            Assert.Equal(0u, pRdr.Close());
        }
    }
}
