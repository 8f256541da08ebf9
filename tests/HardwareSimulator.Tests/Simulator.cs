using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using HardwareSimulator;
using Xunit;

/// <summary>
/// The simulator's window running on its own UI thread, and a UDP peer on 127.0.0.1:6970 that
/// speaks for the bridge.
/// </summary>
public sealed class Simulator : IDisposable
{
    MainTabController form;
    readonly Thread ui;
    readonly UdpClient bridge = new UdpClient(new IPEndPoint(IPAddress.Loopback, 6970));

    public Simulator()
    {
        // The window saves its position in Mono's user settings file: keep it in a folder of the run.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "hwsim-tests"));
        var shown = new ManualResetEventSlim();
        ui = new Thread(() =>
        {
            form = new MainTabController();
            form.Shown += (s, e) => shown.Set();
            Application.Run(form);
        });
        ui.SetApartmentState(ApartmentState.STA);
        ui.IsBackground = true;
        ui.Start();
        Assert.True(shown.Wait(30000), "window not shown");
        Sync();
    }

    public void Send(string command)
    {
        byte[] data = Encoding.ASCII.GetBytes("session|" + command);
        bridge.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, 6969));
    }

    /// <summary>
    /// Reads messages until one starts with the given text; returns all read, that one last.
    /// </summary>
    public List<string> Expect(string start, int timeout = 10000)
    {
        var seen = new List<string>();
        bridge.Client.ReceiveTimeout = timeout;
        IPEndPoint from = null;
        try
        {
            do seen.Add(Encoding.ASCII.GetString(bridge.Receive(ref from)));
            while (!seen.Last().StartsWith(start));
        }
        catch (SocketException)
        {
            Assert.Fail("no " + start + " after " + string.Join(", ", seen));
        }
        return seen;
    }

    /// <summary>
    /// Waits until the simulator has handled everything sent so far, and drops what it answered.
    /// </summary>
    public void Sync()
    {
        Send("ticketprinter|reset");
        Expect("ticketprinter|status|");
        bridge.Client.ReceiveTimeout = 300;
        IPEndPoint from = null;
        try { while (true) bridge.Receive(ref from); } catch (SocketException) { }
    }

    public void Ui(Action action) => form.Invoke(action);

    public T Find<T>(Func<T, bool> where = null) where T : Control
    {
        T found = null;
        Ui(() => found = All(form).OfType<T>().FirstOrDefault(where ?? (c => true)));
        return found;
    }

    static IEnumerable<Control> All(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

    public void Dispose()
    {
        Ui(() => form.Close());
        ui.Join(10000);
        bridge.Close();
    }
}

[CollectionDefinition("simulator")]
public class SimulatorCollection : ICollectionFixture<Simulator> { }
