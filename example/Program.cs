/*
 * Starts the native module and prints its version, reader counts and COM1 check, then runs one
 * session per USB reader and finally shuts the module down with Mpr.Exit. Each session opens
 * reader nDev, writes a greeting line, lights an LED, types block 0 and writes a date field into
 * it, limits the file to 10 bytes, reads the file back as a hex dump and closes. Every call's
 * status code is printed in hex and the run goes on whatever it says.
 */
using System;
using MProtocol;


namespace MProtocol.Example
{
    /// <summary>
    /// Finds the USB readers; on each, shows a line, lights an LED, writes today's date into
    /// block 0 of its carrier and reads the file back.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Progress callback handed to ReadFile; it prints each report and returns true so the read
        /// keeps going, whereas in the tests a callback returning false ends the read with
        /// 0x80000003.
        /// </summary>
        private static Boolean Prog(Int32 nPos, Int32 nMax, Int32 nObj)
        {
            Console.WriteLine("  block {0}: {1} of {2} bytes", nObj, nPos, nMax);
            return true;
        }


        public static void Main()
        {
            Console.WriteLine("Init: 0x{0:X}", Mpr.Init("example"));
            Console.WriteLine("About: 0x{0:X4}, USB readers: {1}, HID readers: {2}, COM1: {3}",
                              Mpr.About(), Mpr.UsbDev(), Mpr.HidDev(), Mpr.ComChk(1));
            for (UInt32 nDev = 0; nDev < Mpr.UsbDev(); nDev++)
            {
                UInt32 nSnr = Mpr.UsbSnr(nDev);
                Console.WriteLine("reader {0}: serial {1}, GetIndx {2}, ID101 0x{3:X4}",
                                  nDev, nSnr, Mpr.GetIndx(nSnr.ToString()), Mpr.GetID101(nDev));
                Mpr pRdr = new Mpr();
                Console.WriteLine("  Open: 0x{0:X}", pRdr.Open(nDev));
                Console.WriteLine("  Display: 0x{0:X}", pRdr.Display(0x00, 0, "Hello, " + nSnr));
                // SetBit on 0 gives a mask with only bit nDev set, so reader 2 gets 0x04 and each
                // reader lights a different LED.
                Console.WriteLine("  ReaderState: 0x{0:X}", pRdr.ReaderState(Mpu.SetBit(0, (Int32)nDev)));
                Console.WriteLine("  SetBlockAttr: 0x{0:X}", pRdr.SetBlockAttr(0, 0x01, 0x00));
                // Field type 0x01 matches the type just given to block 0, since the tests show a
                // mismatched type is refused with 0x80000002; the 32-bit value at offset 0 is
                // today's encoded date.
                Console.WriteLine("  WriteField: 0x{0:X}", pRdr.WriteField(0x01, 0, 0, 32, Mpu.SystemDate()));
                // With the size set to 10, the following read hands back a 10-byte file, as the
                // tests show for SetFileSize(10).
                Console.WriteLine("  SetFileSize: 0x{0:X}", pRdr.SetFileSize(10));
                Byte[] aImg;
                Console.WriteLine("  ReadFile: 0x{0:X}", pRdr.ReadFile(out aImg, Prog));
                Console.WriteLine("  file: {0}", BitConverter.ToString(aImg));
                Console.WriteLine("  Close: 0x{0:X}", pRdr.Close());
            }
            Console.WriteLine("Exit: 0x{0:X}", Mpr.Exit());
        }
    }
}
