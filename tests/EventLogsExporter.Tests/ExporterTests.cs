/*
 * Runs the exporter's non-public Main in this process on a new temp folder with the console
 * captured, then lets each of the four logs pass by its .evtx file or by its failure line.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

public class ExporterTests
{
    [Fact]
    public void MakesTheFolderAndHandlesEachOfTheFourLogs()
    {
        // Neither the unique folder nor its out child exists yet, so the Exists check shows that
        // Main made both.
        string dir = Path.Combine(Path.GetTempPath(), "eventlogs-" + Guid.NewGuid().ToString("N"), "out");
        MethodInfo main = Assembly.Load("EventLogsExporter").GetType("EventLogsExporter.Program")
            .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
        StringWriter output = new StringWriter();
        TextWriter before = Console.Out;
        Console.SetOut(output);
        try { main.Invoke(null, new object[] { new[] { dir } }); }
        finally { Console.SetOut(before); }

        Assert.True(Directory.Exists(dir));
        foreach (string log in new[] { "Application", "System", "Security", "TelbeNo" })
        {
            bool exported = File.Exists(dir + "\\eventlog_" + log.ToLower() + ".evtx");
            bool reported = output.ToString().Contains("Failed to write events: " + log + Environment.NewLine);
            Assert.True(exported || reported, log + " was neither exported nor reported");
        }
    }
}
