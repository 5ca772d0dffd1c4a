/*
 * Checks the program's start-up pieces in turn. XBase writes a default settings file at a fresh
 * temp path, and a second Initialize reads back a value edited into it. UKey is checked for its
 * item after Initialize, and PortScanner.Scan gives false while a loopback listener holds the port
 * and true once it stops.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Elvitra.Diss;
using Xunit;

namespace ZenroTia.Tests
{
    public class DissTests
    {
        [Fact]
        public void StartLoadsSettingsRefusesKeyAndScansWebServer()
        {
            // A new temp name means no file exists yet, so the first Initialize writes the
            // defaults that the next line reads; the empty cWebServer element is then filled so
            // the second Initialize must read it back.
            XBase.filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            XBase.Initialize();
            string xml = File.ReadAllText(XBase.filename);
            Assert.Contains("<cSoftware>DUOKE(C) DISS</cSoftware>", xml);
            File.WriteAllText(XBase.filename, xml.Replace("<cWebServer />", "<cWebServer>127.0.0.1:8080</cWebServer>"));
            XBase.Initialize();
            File.Delete(XBase.filename);
            Assert.Equal("127.0.0.1:8080", XBase.Info.cWebServer);
            Assert.Equal("1.0.0.9", XBase.Info.cRelease);

            UKey.Initialize();
            Assert.Equal(10, UKey.Item.MaxUser);
            Assert.Equal(0, UKey.Item.Model);

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the system choose a free port, which is read back here.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Assert.False(PortScanner.Scan("127.0.0.1", port));
            listener.Stop();
            Assert.True(PortScanner.Scan("127.0.0.1", port));
        }
    }
}
