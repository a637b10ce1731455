namespace DJX81_Flash_win7 {
    using System;
    using System.IO.Ports;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    
    /// <summary>
    /// The serial module. One port is kept open across calls and closed only by SioClose.
    /// </summary>
    [StandardModule]
    public sealed class sio
    {
        private const int BAUD_RATE = 115200;
        
        private const int DATA_BITS = 8;
        
        private const Handshake HAND_SHAKE = Handshake.None;
        
        public static string PortName = "COM1";
        
        private static SerialPort port = new SerialPort(PortName, BAUD_RATE, Parity.None, DATA_BITS, StopBits.One);
        
        private static void SioOpen()
        {
            if (!port.IsOpen)
            {
                port.Handshake = HAND_SHAKE;
                port.PortName = PortName;
                port.Open();
            }
            port.DiscardInBuffer();
        }
        
        /// <summary>
        /// Sends the text and a CR, and returns the reply line without its CR LF, or "" when
        /// nothing arrives within the timeout or the port fails.
        /// </summary>
        public static string SioSendData(string strData, int intTimeout)
        {
            try
            {
                SioOpen();
                port.ReadTimeout = intTimeout;
                port.Write(strData + Constants.vbCr);
                return port.ReadTo(Constants.vbLf).TrimEnd(Conversions.ToChar(Constants.vbCr));
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
                return "";
            }
        }
        
        /// <summary>
        /// Sends sendLen bytes of pData and reads exactly recvLen bytes into pInBox. Returns false
        /// on a timeout or when the port fails.
        /// </summary>
        public static bool SioSendBinData(byte[] pData, ref byte[] pInBox, int sendLen, int recvLen, int intTimeout)
        {
            int n = 0;
            try
            {
                SioOpen();
                port.ReadTimeout = intTimeout;
                port.Write(pData, 0, sendLen);
                while (n < recvLen)
                {
                    n = n + port.Read(pInBox, n, recvLen - n);
                }
                return true;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
                return false;
            }
        }
        
        public static void SioClose()
        {
            if (port.IsOpen)
            {
                port.Close();
            }
        }
    }
}
