using System;
using System.Threading;
using garsaro.shared.Tools;

var cts = new CancellationTokenSource();
AsyncConsole.Read(line =>
{
    Console.WriteLine("line:" + line);
    if (line == "quit")
        cts.Cancel();
}, cts.Token);
Console.WriteLine("done");
