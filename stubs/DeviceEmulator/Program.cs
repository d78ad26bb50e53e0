// Stand-in for the program's devices: starts one DeviceEmulatorHost, e.g.
// `--Mode ecr --Port 5555 --AdminPassword 1234 --OperatorPin 4321 --Log received.txt` or `--Mode raw --Port 9100`;
// `--Mode fiscal --Port 4999` answers a fiscal printer's framed commands; `--Mode serial` opens a pseudo-terminal instead and prints the port name to set on the device
// (a display, a scale with --Weight KG on it, or an STX fiscal printer whose commands go to --Log).
var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
for (var i = 0; i + 1 < args.Length; i += 2)
    options[args[i].TrimStart('-')] = args[i + 1];
string Option(string name, string fallback) => options.TryGetValue(name, out var value) ? value : fallback;

if (Option("Mode", "raw") == "serial")
{
    using var pty = new DeviceEmulator.SerialPty();
    pty.Stx.Log = options.GetValueOrDefault("Log");
    // A scale's weight on the port (kg), as 019's retail page reads it for a weighed item.
    pty.Weight = double.Parse(Option("Weight", "0"), System.Globalization.CultureInfo.InvariantCulture);
    Console.WriteLine($"Device emulator on serial port {pty.SlavePath}; Ctrl+C ends it and shows what was received.");
    var ended = new ManualResetEventSlim();
    Console.CancelKeyPress += (_, e) => { e.Cancel = true; ended.Set(); };
    ended.Wait();
    Console.WriteLine(System.Text.Encoding.UTF8.GetString(pty.Received));
    foreach (var command in pty.Stx.Commands)
        Console.WriteLine(command);
    return;
}

// `--Mode fiscal --Port pty` serves the fiscal printer on a pseudo-terminal, for a driver on a serial port.
var onPty = Option("Port", "9100") == "pty";
using var host = new DeviceEmulator.DeviceEmulatorHost(
    Option("Mode", "raw") == "ecr" ? DeviceEmulator.EmulatorMode.Ecr :
    Option("Mode", "raw") == "fiscal" ? DeviceEmulator.EmulatorMode.Fiscal : DeviceEmulator.EmulatorMode.Raw,
    onPty ? 0 : int.Parse(Option("Port", "9100")), Option("AdminPassword", "1234"), Option("OperatorPin", "1"));
host.Log = options.GetValueOrDefault("Log");
if (onPty)
    Console.WriteLine($"Device emulator ({host.Mode}) on serial port {host.StartSerial()}; Ctrl+C ends it.");
else
{
    host.Start();
    Console.WriteLine($"Device emulator ({host.Mode}) on 127.0.0.1:{host.Port}; Ctrl+C ends it.");
}
var done = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; done.Set(); };
done.Wait();
