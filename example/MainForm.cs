/*
 * Hosts Port's label, port list and connect button beside a send line and a read-only box of
 * received text. Clicking Send transmits the typed text only while the port is open. A 100 ms
 * timer empties the port's receive queue into the box.
 */
using System;
using System.Windows.Forms;

namespace melroTix
{
    /// <summary>
    /// Example host of Port's controls: a line to send and a box of the bytes received.
    /// </summary>
    class MainForm : Form
    {
        Port port = new Port(9600, 10, 10, 256, 256);
        TextBox txtSend = new TextBox();
        Button btnSend = new Button();
        TextBox txtReceived = new TextBox();
        Timer timer = new Timer();

        public MainForm()
        {
            Text = "melroTix";
            txtSend.SetBounds(10, 40, 190, 20);
            btnSend.SetBounds(205, 40, 75, 23);
            btnSend.Text = "Send";
            btnSend.Click += new EventHandler(btnSend_Click);
            txtReceived.SetBounds(10, 70, 270, 150);
            txtReceived.Multiline = true;
            txtReceived.ReadOnly = true;
            // The Port controls get no bounds here, so their placement comes from the Port
            // constructor.
            Controls.AddRange(new Control[] { port.lblPort, port.cboxPort, port.btnConnect, txtSend, btnSend, txtReceived });

            timer.Interval = 100;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            if (port.IsOpen)
                port.transmit(txtSend.Text);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Each byte is cast straight to a char, so bytes above 127 show as single Latin-1
            // characters and are never decoded as multi-byte text.
            while (port.rxQ.Count > 0)
                txtReceived.AppendText(((char)port.rxQ.pop()).ToString());
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
