// Stand-in of an Android phone for the head: starts the head (SELDENOR.Mobile.Vote.Droid) on the AndroidDevice stand-in with optional intent data (e.g. tv2vote://QA),
// prints the text screen to stdout and forwards stdin lines as commands. Launcher-only commands:
// "sleep MS" and "wait TEXT" (waits up to 30 s for TEXT on the screen), handy in piped scripts.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Emulator;

var head = Assembly.Load("SELDENOR.Mobile.Vote.Droid");
var data = args.FirstOrDefault(a => a.Length > 0);

var dev = AndroidDevice.Start(head, data, Console.Out);
Console.WriteLine("[device] " + AndroidDevice.Help + " | sleep MS | wait TEXT");
var input = new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null && !dev.Exited)
    {
        line = line.Trim();
        if (line.StartsWith("sleep ")) { Thread.Sleep(int.Parse(line.Substring(6))); continue; }
        if (line.StartsWith("wait ")) { dev.WaitFor(line.Substring(5), TimeSpan.FromSeconds(30)); continue; }
        dev.Send(line);
        if (line == "quit") return;
    }
    Thread.Sleep(1500); // end of input: let the last screen print
    dev.Stop();
}) { IsBackground = true };
input.Start();
while (input.IsAlive && !dev.Exited) Thread.Sleep(50);
if (dev.Exited) { Thread.Sleep(200); dev.Stop(); }
