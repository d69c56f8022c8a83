/*
 * Tests Port on a machine where /dev/ttyUSB0 and /dev/ttyUSB1 exist and /dev/ttyUSB9 does not. The
 * tests cover port listing, layout, renaming, connect toggling and the message box shown for a
 * missing port. The receive test needs what is sent to come back into the same opened port.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace melroTix
{
    public class PortTests
    {
        /// <summary>
        /// Runs act, closing the boxes it shows; says whether one was shown.
        /// </summary>
        static bool closesBox(Action act)
        {
            bool shown = false;
            // This Forms timer ticks only while a message loop runs, so during act it fires only
            // inside a modal box that act opened; if none opens, shown stays false.
            Timer timer = new Timer { Interval = 300 };
            timer.Tick += delegate
            {
                // The forms are copied first because closing one removes it from OpenForms while
                // it is being enumerated.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    f.Close();
                    shown = true;
                }
            };
            timer.Start();
            act();
            // Disposed right after act, so no tick can close forms belonging to later code.
            timer.Dispose();
            return shown;
        }

        [Fact]
        public void listsPortsAndLaysOutControls()
        {
            Port port = new Port(9600, 10, 10, 16, 16);
            Assert.True(port.cboxPort.Items.Contains("/dev/ttyUSB0"));
            Assert.True(port.cboxPort.Items.Contains("/dev/ttyUSB1"));
            Assert.Equal(0, port.cboxPort.SelectedIndex);
            Assert.Equal(port.cboxPort.Items[0], port.SerialPort.PortName);
            Assert.True(port.PortsExist);
            // With 10 passed as the x origin, the label lands at 10, the list at 60 and the button
            // at 140.
            Assert.Equal(10, port.lblPort.Location.X);
            Assert.Equal(60, port.cboxPort.Location.X);
            Assert.Equal(140, port.btnConnect.Location.X);
        }

        [Fact]
        public void choosingPortRenamesAndReopens()
        {
            Port port = new Port(9600, 10, 10, 16, 16);
            port.cboxPort.SelectedItem = "/dev/ttyUSB0";
            // The first selection matches what is already chosen, so this second one is the real
            // rename.
            port.cboxPort.SelectedItem = "/dev/ttyUSB1";
            Assert.Equal("/dev/ttyUSB1", port.SerialPort.PortName);
            port.btnConnect.PerformClick();
            // Renaming while connected must leave the port open under its new name.
            port.cboxPort.SelectedItem = "/dev/ttyUSB0";
            Assert.Equal("/dev/ttyUSB0", port.SerialPort.PortName);
            Assert.True(port.IsOpen);
            port.cboxPort.Items.Add("/dev/ttyUSB9");
            // The added item names a port that does not exist, so choosing it shows a box and
            // leaves the button offering Connect.
            Assert.True(closesBox(() => port.cboxPort.SelectedItem = "/dev/ttyUSB9"));
            Assert.Equal("Connect", port.btnConnect.Text);
        }

        [Fact]
        public void connectButtonTogglesAndReportsMissingPort()
        {
            Port port = new Port(9600, 10, 10, 16, 16);
            port.btnConnect.PerformClick();
            Assert.True(port.IsOpen);
            Assert.Equal("Disconnect", port.btnConnect.Text);
            port.btnConnect.PerformClick();
            Assert.False(port.IsOpen);
            Assert.Equal("Connect", port.btnConnect.Text);
            port.SerialPort.PortName = "/dev/ttyUSB9";
            Assert.True(closesBox(port.btnConnect.PerformClick));
            Assert.False(port.IsOpen);
            Assert.Equal("Connect", port.btnConnect.Text);
        }

        [Fact]
        public void openAndCloseReportMissingPort()
        {
            Port port = new Port(9600, 10, 10, 16, 16);
            Assert.True(port.Open());
            Assert.True(port.IsOpen);
            port.Close();
            Assert.False(port.IsOpen);
            // The missing name makes Open show a box and return false; opened starts true so that
            // false is proven.
            port.SerialPort.PortName = "/dev/ttyUSB9";
            bool opened = true;
            Assert.True(closesBox(() => opened = port.Open()));
            Assert.False(opened);
        }

        [Fact]
        public void transmittedBytesComeBackIntoRxQ()
        {
            Port port = new Port(9600, 10, 10, 16, 16);
            port.Open();
            port.transmit("hi");
            // Only the first 2 of the 3 bytes go out, which is why 3 never shows up in rxQ.
            port.transmit(new byte[] { 1, 2, 3 }, 2);
            // This waits up to 100 × 20 ms = 2 s for all 4 bytes to arrive.
            for (int i = 0; i < 100 && port.SerialPort.BytesToRead < 4; i++)
                System.Threading.Thread.Sleep(20);
            System.Threading.Thread.Sleep(100);
            // Mono's SerialPort never raises DataReceived: raise it as .NET Framework does.
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            Type argsType = typeof(SerialDataReceivedEventArgs);
            // The event args have no public constructor, so they are built through reflection with
            // SerialData.Chars.
            object args = Activator.CreateInstance(argsType, flags, null, new object[] { SerialData.Chars }, null);
            typeof(SerialPort).GetMethod("OnDataReceived", flags, null, new[] { argsType }, null)
                .Invoke(port.SerialPort, new[] { args });
            // Closing first means nothing can be added to rxQ while it is being read.
            port.Close();
            Assert.Equal(new byte[] { (byte)'h', (byte)'i', 1, 2 },
                new[] { port.rxQ.pop(), port.rxQ.pop(), port.rxQ.pop(), port.rxQ.pop() });
            // An empty queue here proves no byte beyond the four was queued.
            Assert.Equal(0, port.rxQ.Count);
        }
    }
}
