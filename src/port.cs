/*
 * Wraps one serial port with a label, port combo box and Connect button, exposed as public fields
 * for the caller to place on a form. Their positions are computed from the X and Y passed to the
 * constructor. Received bytes are moved, one at a time, from the port's DataReceived event into
 * rxQ. The button opens or closes the port and relabels itself. Choosing another combo entry
 * retargets the port, reopening it if it was open.
 */
using System;

using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing;

using galreNo;

namespace melroTix
{
    class Port
    {
        // GUI controls
        public ComboBox     cboxPort;
        public Label        lblPort;

        public SerialPort   SerialPort;
        public Button       btnConnect;

        // receive buffer space
        public cQue rxQ;
        public cQue txQ;

        // GUI vars
        int _x;
        int _y;
        bool _IsOpen;

        /// <summary>
        /// True when the combo got at least one name from GetPortNames at construction; the list is
        /// not refreshed afterwards.
        /// </summary>
        public bool PortsExist
        {
            get
            {
                if (cboxPort.Items.Count == 0)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// rxSize and txSize go straight to the cQue constructors. With no ports found, PortName
        /// keeps the SerialPort default and the selection handler is never attached.
        /// </summary>
        public Port(int Baud, int X, int Y, int rxSize, int txSize)
        {

            SerialPort = new SerialPort();
            SerialPort.BaudRate = Baud;
            SerialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);

            rxQ = new galreNo.cQue(rxSize);
            txQ = new galreNo.cQue(txSize);

            lblPort = new Label();
            lblPort.Name = "lblComPort";
            lblPort.Text = "Port";
            lblPort.Size = new Size(35, 15);
            lblPort.Location = new System.Drawing.Point(X, Y +3);

            string[] Ports = SerialPort.GetPortNames();

            cboxPort = new ComboBox();
            cboxPort.Name = "cboxPort";
            cboxPort.Size = new Size(70, 20);
            // Controls sit side by side: with X = 10 the combo starts at 10 + 35 + 15 = 60 and the
            // button at 60 + 70 + 10 = 140.
            cboxPort.Location = new System.Drawing.Point(lblPort.Location.X + lblPort.Size.Width + 15, Y);
            if (Ports.Length == 0)
            {               
                MessageBox.Show("No Comm Ports Found", "Comm Port Error", MessageBoxButtons.OK);
            }
            else
            {
                foreach (string s in Ports)
                    this.cboxPort.Items.Add(s);

                this.cboxPort.SelectedIndex = 0;
                // Attached only after SelectedIndex is set, so the initial selection does not run
                // the handler; PortName is set directly on the next line instead.
                this.cboxPort.SelectedIndexChanged += new System.EventHandler(this.cboxPort_SelectedIndexChanged);

                SerialPort.PortName = cboxPort.SelectedItem.ToString();

           
            }

            btnConnect = new Button();
            btnConnect.Text = "Connect";
            btnConnect.Location = new System.Drawing.Point(cboxPort.Location.X + cboxPort.Size.Width + 10 , Y);
            btnConnect.Click += new EventHandler(btnConnect_Click);         

        }
        public void transmit(string buffer)
        {
            SerialPort.Write(buffer);

        }
        /// <summary>
        /// Writes len bytes from offset 0; len larger than the array makes Write throw.
        /// </summary>
        public void transmit(byte[] buffer, ushort len)
        {
                SerialPort.Write(buffer, 0, len);
        }

        public bool IsOpen
        {
            get
            {
                return SerialPort.IsOpen;
            }
        }

        /// <summary>
        /// Any exception becomes a message box and false. Unlike the button handler, btnConnect's
        /// text is left unchanged.
        /// </summary>
        public bool Open()
        {
            try
            {
                SerialPort.Open();
                return true;
            }
            catch (Exception)
            {
                string err = "Com Port Error. Make sure the port exists and is not in use";
                MessageBox.Show(null, err, "Comm Port Error", MessageBoxButtons.OK);
                return false;
            }

        }

        public void Close()
        {
            SerialPort.Close();

        }

        private void cboxPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SerialPort.IsOpen)
            {
                // SerialPort refuses a PortName change while open, so the port is closed first. If
                // reopening fails the button reverts to "Connect".
                SerialPort.Close();
                SerialPort.PortName = cboxPort.SelectedItem.ToString();
                if (!Open())
                    btnConnect.Text = "Connect";
            }
            else
                SerialPort.PortName = cboxPort.SelectedItem.ToString();

        }

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // SerialPort raises this event on a secondary thread, so rxQ is filled from that
            // thread, not the UI thread.
            int Num = SerialPort.BytesToRead;


            byte[] buffer = new byte[Num];
            int i = 0;

            // read in all the bytes in the serial RX buffer
            Num = SerialPort.Read(buffer, 0, Num);

            // feed individual bytes to the receive queue
            while (i < Num)
            {
                this.rxQ.push(buffer[i++]);
            }
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            if (SerialPort.IsOpen)
            {
                btnConnect.Text = "Connect";
                SerialPort.Close();

            }
            else
            {
                try
                {
                    SerialPort.Open();
                    btnConnect.Text = "Disconnect";
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString(), "Comm Port Error", MessageBoxButtons.OK);
                }
            }
        }
    }

}
