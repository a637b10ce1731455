/*
 * Windows form that loads a MOT file into one shared RX610 image and writes it to the board over
 * the serial port named in the combo box. Open must succeed first, because Write refuses to run
 * until MOT_LOADED is set. Write then connects, erases, programs and disconnects, in that order.
 */
namespace DJX81_Flash_win7 {
    using System;
    using System.IO.Ports;
    using System.Windows.Forms;
    using Microsoft.VisualBasic;
    
    public partial class Form1 : Form
    {
        /// <summary>
        /// Kept for the form's lifetime, so the image loaded by Open is the one Write programs; as
        /// the tests show, a later failed Open leaves nothing loaded.
        /// </summary>
        private RX610 rx = new RX610();
        
        public Form1()
        {
            this.InitializeComponent();
            // Lists only the ports present when the form starts; since Write reads cmbPort.Text, a
            // typed port name is used as well.
            this.cmbPort.Items.AddRange(SerialPort.GetPortNames());
        }
        
        private void btnOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "MOT file (*.mot)|*.mot";
            if ((dlg.ShowDialog() != DialogResult.OK))
            {
                return;
            }
            if (this.rx.OpenBinFile(dlg.FileName))
            {
                // The checksum covers image offsets 0x40000 through 0xFFFFF and is shown in
                // hexadecimal.
                MessageBox.Show((dlg.FileName + Constants.vbCrLf + "CheckSum : " + Conversion.Hex(this.rx.GetCS(0x40000, 0xFFFFF))), "OPEN");
            }
            else
            {
                MessageBox.Show((dlg.FileName + Constants.vbCrLf + "could not be loaded."), "ERROR");
            }
        }
        
        private void btnWrite_Click(object sender, EventArgs e)
        {
            // Records the first step that failed; later steps are skipped, so an empty string
            // after the chain means all four steps passed.
            string strStep = "";
            int intRange = 0;
            long lngStartAdr = 0x80000;
            if (!this.rx.MOT_LOADED)
            {
                MessageBox.Show("Open a MOT file first.", "ERROR");
                return;
            }
            // The wide erase also clears FFF60000 and FFF70000, so writing starts at 0x60000.
            if (this.chkWide.Checked)
            {
                intRange = 1;
                lngStartAdr = 0x60000;
            }
            // Must be set before FlashConnect, which works on sio.PortName; the tests set the port
            // the same way before connecting.
            sio.PortName = this.cmbPort.Text;
            if (!this.rx.FlashConnect())
            {
                strStep = "Connect";
            }
            else if (!this.rx.FlashErase(intRange))
            {
                strStep = "Erase";
            }
            else if (!this.rx.FlashProgram(lngStartAdr, this.txtAdr, this.pbWrite))
            {
                strStep = "Program";
            }
            else if (!this.rx.FlashDisconnect())
            {
                strStep = "Disconnect";
            }
            if ((strStep == ""))
            {
                MessageBox.Show("Write complete.", "WRITE");
            }
            else
            {
                MessageBox.Show((strStep + " failed."), "ERROR");
            }
        }
    }
}
