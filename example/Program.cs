/*
 * Starts logging in the folder given as the first argument, logs each further argument on its own
 * line, then their count and all of them joined, and stops logging.
 */
using System;
using ALREVEX.Log;

// Usage: dotnet run --project example -- <folder> [message ...]
bool ok = LogClient.Instance.InitLog(args[0]);
Console.WriteLine("InitLog: " + ok);
if (!ok)
{
    return 1;
}
string[] messages = args[1..];
foreach (string message in messages)
{
    LogClient.Instance.AddLog(message);
}
LogClient.AddFormatLog("{0} message(s)", messages.Length);
LogClient.AddMultiLog(messages);
LogClient.Instance.UninitLog();
return 0;
