/*
 * Holds a 1 MB byte image filled from the S3 records of a Motorola S-record file, and sends it out
 * through sio as fixed 1033-byte command frames. OpenBinFile resets the image above ADR_TOP to
 * 0xFF and passes each line to SetMotData; only a file whose lines all parse sets MOT_LOADED. The
 * Flash methods each build one frame with a Set…Command helper, send it, check a four-byte reply,
 * and close sio before returning. Every frame is FF FE, two ASCII command letters, payload through
 * index 1031, and at 1032 the low byte of the sum of bytes 2 to 1031. GetWriteCount and
 * SetFlashWriteCommand both skip 1024-byte blocks that are all 0xFF, so such blocks are neither
 * counted nor sent.
 */
namespace DJX81_Flash_win7 {
    using System;
    using System.Runtime.CompilerServices;
    using System.Diagnostics;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using Microsoft.VisualBasic.Devices;
    using System.IO.Ports;
    using System.Windows.Forms;
    using Microsoft.VisualBasic.ApplicationServices;
    using System.Threading;
    using System.IO;
    using System.Text;
    
    public class RX610
    {
        /// <summary>
        /// InitROM refills from this address (262144, 0x40000) upward; bytes below it are never
        /// reset, so they keep zero from construction or whatever an earlier load wrote.
        /// </summary>
        private const long ADR_TOP = 262144;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _MOT_LOADED;
        
        /// <summary>
        /// Covers addresses 0 to 1048575 (0xFFFFF). SetMotData keeps only five hex digits of an S3
        /// address, so a record's start address always falls inside this range.
        /// </summary>
        private byte[] intRom;
        
        /// <summary>
        /// Only OpenBinFile sets this true, after every line parses. InitROM clears it, so a reload
        /// or a failed load leaves it false.
        /// </summary>
        public bool MOT_LOADED
        {
            [DebuggerNonUserCode()]
            get
            {
                return this._MOT_LOADED;
            }
            [DebuggerNonUserCode()]
            set
            {
                this._MOT_LOADED = value;
            }
        }
        
        public RX610()
        {
            this.MOT_LOADED = false;
            this.intRom = new byte[1048576];
            this.InitROM();
        }
        
        /// <summary>
        /// The long index is converted to int, so it must lie in 0..1048575.
        /// </summary>
        [IndexerName("ROM")]
        public byte this[long ix]
        {
            get
            {
                return this.intRom[Conversions.ToInteger(ix)];
            }
            set
            {
                this.intRom[Conversions.ToInteger(ix)] = value;
            }
        }
        
        public void InitROM()
        {
            long i = ADR_TOP;
            for (; ((i <= 1048575L));  i = (i + 1L))
            {
                intRom[Conversions.ToInteger(i)] = 255;
            }
            this.MOT_LOADED = false;
        }
        
        /// <summary>
        /// Plain sum over adrStart..adrEnd inclusive, not truncated to a byte; one 1024-byte block
        /// of 0xFF gives 261120.
        /// </summary>
        public long GetCS(long adrStart, long adrEnd)
        {
            long i = default(long);
            long iSum = default(long);
            iSum = 0;
            for (i = adrStart; ((i <= adrEnd)); i = (i + 1))
            {
                iSum = (iSum + intRom[Conversions.ToInteger(i)]);
            }
            return iSum;
        }
        
        /// <summary>
        /// Counts blocks that start at adrStart, adrStart+1024, … up to adrEnd and hold any byte
        /// other than 0xFF. From 262144 to 1039360 there are 760 block starts, and each block is
        /// read in full.
        /// </summary>
        public long GetWriteCount(long adrStart, long adrEnd)
        {
            long i = default(long);
            long cnt = default(long);
            int k = default(int);
            cnt = 0;
            for (i = adrStart; ((i <= adrEnd)); i = (i + 1024))
            {
                for (k = 0; ((k <= 1023)); k = (k + 1))
                {
                    if ((intRom[Conversions.ToInteger((i + k))] != 255))
                    {
                        cnt = (cnt + 1);
                        // Stops at the first such byte, so a block counts once.
                        break;
                    }
                }
            }
            return cnt;
        }
        
        public bool FlashConnect()
        {
            bool return_ = default(bool);
            string b = default(string);
            return_ = false;
            // Success requires the reply to equal "CT" exactly; sio is closed whatever the reply.
            b = sio.SioSendData("AL~FLASHDR", 500);
            if ((b == "CT"))
            {
                return_ = true;
            }
            sio.SioClose();
            return return_;
        }
        
        public bool FlashErase(int intRange)
        {
            bool return_ = default(bool);
            byte[] pData = new byte[1033];
            byte[] pInBox = new byte[4];
            return_ = false;
            this.SetFlashModeEraseCommand(ref pData, intRange);
            if (sio.SioSendBinData(pData, ref pInBox, 1033, 4, 3000))
            {
                // The reply must be "BE" followed by CR LF, echoing the command letters.
                if (((((pInBox[0] == 66) 
                            & (pInBox[1] == 69)) 
                            & (pInBox[2] == 13)) 
                            & (pInBox[3] == 10)))
                {
                    return_ = true;
                }
            }
            sio.SioClose();
            return return_;
        }
        
        /// <summary>
        /// Walks 1024-byte blocks up to the one starting at 1039360 (0xFDC00, ending at 1040383).
        /// Blocks that are all 0xFF are skipped without sending, and txt shows each sent block's
        /// address in hex.
        /// </summary>
        public bool FlashProgram(long lngStartAdr, TextBox txt, ProgressBar pbar)
        {
            bool return_ = default(bool);
            long i = default(long);
            byte[] pData = new byte[1033];
            byte[] pInBox = new byte[4];
            return_ = true;
            pbar.Value = 0;
            // The +1 leaves room for the +2 in the loop: after n−1 sent blocks Value is n−1 and
            // briefly reaches n+1, which equals Maximum.
            pbar.Maximum = Conversions.ToInteger((this.GetWriteCount(lngStartAdr, 1039360) + 1));
            for (i = lngStartAdr; ((i <= 1039360)); i = (i + 1024))
            {
                bool a = default(bool);
                a = this.SetFlashWriteCommand(ref pData, i);
                if (a)
                {
                    txt.Text = Conversion.Hex(i);
                    // A failed send, or a reply other than "PG\r\n", ends the loop with false.
                    a = sio.SioSendBinData(pData, ref pInBox, 1033, 4, 1000);
                    if (a)
                    {
                        if (((((pInBox[0] == 80) 
                                    & (pInBox[1] == 71)) 
                                    & (pInBox[2] == 13)) 
                                    & (pInBox[3] == 10)))
                        {
                        }
                        else
                        {
                            return_ = false;
                            break;
                        }
                    }
                    else
                    {
                        return_ = false;
                        break;
                    }
                    // The net step is one per sent block.
                    pbar.Value = (pbar.Value + 2);
                    pbar.Value = (pbar.Value - 1);
                    System.Threading.Thread.Sleep(20);
                }
            }
            // Runs whether the loop finished or broke, and sets Maximum two below its starting
            // value.
            pbar.Maximum = Conversions.ToInteger((this.GetWriteCount(lngStartAdr, 1039360) - 1));
            sio.SioClose();
            return return_;
        }
        
        public bool FlashDisconnect()
        {
            bool return_ = default(bool);
            byte[] pData = new byte[1033];
            byte[] pInBox = new byte[4];
            return_ = false;
            this.SetFlashModeEndCommand(ref pData);
            if (sio.SioSendBinData(pData, ref pInBox, 1033, 4, 1000))
            {
                // The reply must be "ED" plus CR LF.
                if (((((pInBox[0] == 69) 
                            & (pInBox[1] == 68)) 
                            & (pInBox[2] == 13)) 
                            & (pInBox[3] == 10)))
                {
                    return_ = true;
                }
            }
            sio.SioClose();
            return return_;
        }
        
        /// <summary>
        /// Payload is a list of 4-byte big-endian entries in the same form as the address field of
        /// the "PG" frame.
        /// </summary>
        private void SetFlashModeEraseCommand(ref byte[] buff, int intRange)
        {
            int i = default(int);
            int intCs = default(int);
            buff[0] = 255;
            buff[1] = 254;
            buff[2] = 66;
            buff[3] = 69;
            i = 4;
            // An intRange of 1 or more adds two entries (16 in all, ending at index 68); otherwise
            // 14 entries end at index 60.
            if ((intRange >= 1))
            {
                buff[i] = 255;
                buff[(i + 1)] = 246;
                buff[(i + 2)] = 0;
                buff[(i + 3)] = 0;
                i = (i + 4);
                buff[i] = 255;
                buff[(i + 1)] = 247;
                buff[(i + 2)] = 0;
                buff[(i + 3)] = 0;
                i = (i + 4);
            }
            buff[i] = 255;
            buff[(i + 1)] = 248;
            buff[(i + 2)] = 0;
            buff[(i + 3)] = 0;
            i = (i + 4);
            buff[i] = 255;
            buff[(i + 1)] = 249;
            buff[(i + 2)] = 0;
            buff[(i + 3)] = 0;
            i = (i + 4);
            buff[i] = 255;
            buff[(i + 1)] = 250;
            buff[(i + 2)] = 0;
            buff[(i + 3)] = 0;
            i = (i + 4);
            buff[i] = 255;
            buff[(i + 1)] = 251;
            buff[(i + 2)] = 0;
            buff[(i + 3)] = 0;
            i = (i + 4);
            buff[i] = 255;
            buff[(i + 1)] = 252;
            buff[(i + 2)] = 0;
            buff[(i + 3)] = 0;
            i = (i + 4);
            buff[i] = 255;
            buff[(i + 1)] = 253;
            buff[(i + 2)] = 0;
            buff[(i + 3)] = 0;
            i = (i + 4);
            buff[i] = 255;
            buff[(i + 1)] = 254;
            buff[(i + 2)] = 0;
            buff[(i + 3)] = 0;
            i = (i + 4);
            buff[i] = 255;
            buff[(i + 1)] = 255;
            buff[(i + 2)] = 0;
            buff[(i + 3)] = 0;
            i = (i + 4);
            // The last six entries step the third byte by 0x20, from 20 to C0.
            buff[i] = 255;
            buff[(i + 1)] = 255;
            buff[(i + 2)] = 32;
            buff[(i + 3)] = 0;
            i = (i + 4);
            buff[i] = 255;
            buff[(i + 1)] = 255;
            buff[(i + 2)] = 64;
            buff[(i + 3)] = 0;
            i = (i + 4);
            buff[i] = 255;
            buff[(i + 1)] = 255;
            buff[(i + 2)] = 96;
            buff[(i + 3)] = 0;
            i = (i + 4);
            buff[i] = 255;
            buff[(i + 1)] = 255;
            buff[(i + 2)] = 128;
            buff[(i + 3)] = 0;
            i = (i + 4);
            buff[i] = 255;
            buff[(i + 1)] = 255;
            buff[(i + 2)] = 160;
            buff[(i + 3)] = 0;
            i = (i + 4);
            buff[i] = 255;
            buff[(i + 1)] = 255;
            buff[(i + 2)] = 192;
            buff[(i + 3)] = 0;
            i = (i + 4);
            for (; ((i <= 1031)); i = (i + 1))
            {
                buff[i] = 255;
            }
            intCs = 0;
            // The checksum covers the command letters and payload but not the FF FE header, and
            // only its low 8 bits are stored.
            for (i = 2; ((i <= 1031)); i = (i + 1))
            {
                intCs = (intCs + buff[i]);
            }
            buff[1032] = ((byte)((intCs & 255)));
        }
        
        /// <summary>
        /// Returns whether any of the 1024 bytes at adr is not 0xFF. On false the checksum byte is
        /// left as it was, and FlashProgram sends nothing.
        /// </summary>
        private bool SetFlashWriteCommand(ref byte[] buff, long adr)
        {
            int i = default(int);
            long w = default(long);
            int intCs = default(int);
            bool wkB = default(bool);
            string wkS = default(string);
            buff[0] = 255;
            buff[1] = 254;
            buff[2] = 80;
            buff[3] = 71;
            i = 4;
            // Image offset 262144 (0x40000) becomes 0xFFF40000 and is sent as FF F4 00 00 in bytes
            // 4 to 7.
            w = (4293918720L + adr);
            // Because w is at least 0xFFF00000, the hex string always has eight digits, so the
            // four two-digit slices cover it.
            wkS = Conversion.Hex(w);
            buff[4] = Conversions.ToByte(Math.Round(Conversion.Val(("&H" 
                                + (Strings.Mid(wkS, 1, 2) + "&")))));
            buff[5] = Conversions.ToByte(Math.Round(Conversion.Val(("&H" 
                                + (Strings.Mid(wkS, 3, 2) + "&")))));
            buff[6] = Conversions.ToByte(Math.Round(Conversion.Val(("&H" 
                                + (Strings.Mid(wkS, 5, 2) + "&")))));
            buff[7] = Conversions.ToByte(Math.Round(Conversion.Val(("&H" 
                                + (Strings.Mid(wkS, 7, 2) + "&")))));
            wkB = false;
            // Copies image bytes adr..adr+1023 into indexes 8..1031; adr is a by-value parameter,
            // so the caller's address is unchanged.
            for (i = 8; ((i <= 1031)); i = (i + 1))
            {
                buff[i] = intRom[Conversions.ToInteger(adr)];
                if ((buff[i] != 255))
                {
                    wkB = true;
                }
                adr = (adr + 1);
            }
            if (wkB)
            {
                intCs = 0;
                for (i = 2; ((i <= 1031)); i = (i + 1))
                {
                    intCs = (intCs + buff[i]);
                }
                buff[1032] = ((byte)((intCs & 255)));
            }
            return wkB;
        }
        
        /// <summary>
        /// With no payload, the checksum is always (137 + 1028 × 255) &amp; 255 = 262277 &amp; 255
        /// = 133.
        /// </summary>
        private void SetFlashModeEndCommand(ref byte[] buff)
        {
            int i = default(int);
            int intCs = default(int);
            buff[0] = 255;
            buff[1] = 254;
            buff[2] = 69;
            buff[3] = 68;
            for (i = 4; ((i <= 1031)); i = (i + 1))
            {
                buff[i] = 255;
            }
            intCs = 0;
            for (i = 2; ((i <= 1031)); i = (i + 1))
            {
                intCs = (intCs + buff[i]);
            }
            buff[1032] = ((byte)((intCs & 255)));
        }
        
        public bool OpenBinFile(string strFile)
        {
            Encoding getEncoding = Encoding.GetEncoding("shift_jis");
            string[] strLines = default(string[]);
            long lngCntL = default(long);
            int wkI = default(int);
            // Resetting first means a failed load leaves MOT_LOADED false while part of the new
            // data stays in the image.
            this.InitROM();
            try
            {
                strLines = File.ReadAllLines(strFile, getEncoding);
                for (lngCntL = 0; ((lngCntL <= (strLines.Length - 1))); lngCntL = (lngCntL + 1))
                {
                    wkI = this.SetMotData(strLines[Conversions.ToInteger(lngCntL)]);
                    // Only code 1 aborts, which includes an empty line; codes 2 and 3 are ignored
                    // and reading continues.
                    if ((wkI == 1))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading or parsing, such as a record whose data runs past
                // index 1048575, shows its message and returns false.
                ProjectData.SetProjectError(ex);
                MessageBox.Show(Information.Err().Description, "ERROR");
                ProjectData.ClearProjectError();
                return false;
            }
            this.MOT_LOADED = true;
            return true;
        }
        
        /// <summary>
        /// Returns 0 after storing an S3 record's data, 1 if the line does not start with "S", 2
        /// for S1 or S2, and 3 for any other type; only the S3 path writes to the image.
        /// </summary>
        public int SetMotData(string strLine)
        {
            string strHexVal = default(string);
            int intHexVal = default(int);
            int intMotKind = default(int);
            long intEndPoint = default(long);
            long intAdrD = default(long);
            String strAdr = default(String);
            long lngAdr = default(long);
            if ((Strings.Mid(strLine, 1, 1) != "S"))
            {
                return 1;
            }
            // Val returns 0 for a non-digit, so such a type character yields code 3.
            intMotKind = Conversions.ToInteger(Math.Round(Conversion.Val(Strings.Mid(strLine, 2, 1))));
            switch (intMotKind)
            {
                case 1:
                case 2:
                    return 2;
            }
            if ((intMotKind != 3))
            {
                return 3;
            }
            strHexVal = Strings.Mid(strLine, 3, 2);
            // The count byte, in hex, covers the 4 address bytes, the data and one checksum byte.
            intHexVal = Conversions.ToInteger(Math.Round(Conversion.Val(("&H" 
                                + strHexVal))));
            switch ((intMotKind - 1))
            {
                case 0:
                    intAdrD = 9;
                    intEndPoint = ((intHexVal - 3) 
                                * 2L) 
                                + 9 - 1;
                    strAdr = Strings.Mid(strLine, 5, 4);
                    break;
                case 1:
                    intAdrD = 11;
                    intEndPoint = ((intHexVal - 4) 
                                * 2L) 
                                + 11 - 1;
                    strAdr = Strings.Mid(strLine, 5, 6);
                    break;
                case 2:
                    intAdrD = 13;
                    // Example: count 0x15 = 21 gives 16 data bytes and intEndPoint 44, so pairs
                    // start at 13, 15, … 43; the trailing checksum pair is neither stored nor
                    // checked.
                    intEndPoint = ((intHexVal - 5) 
                                * 2L) 
                                + 13 - 1;
                    strAdr = Strings.Mid(strLine, 5, 8);
                    // Keeps the last five of the eight address digits: "FFF40000" becomes "40000"
                    // = 262144, which SetFlashWriteCommand turns back into 0xFFF40000 by adding
                    // 0xFFF00000.
                    strAdr = Strings.Mid(strAdr, 4);
                    break;
            }
            lngAdr = Conversions.ToLong(Math.Round(Conversion.Val(("&H" 
                                + (strAdr + "&")))));
            for (; ((intAdrD <= intEndPoint)); intAdrD = (intAdrD + 2))
            {
                strHexVal = Strings.Mid(strLine, Conversions.ToInteger(intAdrD), 2);
                intHexVal = Conversions.ToInteger(Math.Round(Conversion.Val(("&H" 
                                + strHexVal))));
                this.intRom[Conversions.ToInteger(lngAdr)] = Conversions.ToByte(intHexVal);
                lngAdr = (lngAdr + 1);
            }
            return 0;
        }
    }
}
