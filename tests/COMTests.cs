/*
 * Fills a temp file with three entry names, points ROT_ENTRIES at it and expects three running
 * objects, a name filter that keeps one, and no objects once the file is gone.
 */
using System;
using System.IO;
using Xunit;
using Yaulw.Win32;

public class COMTests
{
    [Fact]
    public void ListsTheRunningObjectsFromTheTable()
    {
        string entries = Path.GetTempFileName();
        File.WriteAllLines(entries, new[] { "!{0000-Calc}", "Sheet.Document:1", "clsid:Viewer" });
        try
        {
            Environment.SetEnvironmentVariable("ROT_ENTRIES", entries);
            Assert.Equal(3, COM.GetRunningObjects().Count);
            Assert.Equal(3, COM.GetActiveObjects("").Count);

            var sheets = COM.GetActiveObjects("Sheet");
            Assert.Equal(new[] { "Sheet.Document:1" }, sheets.Keys);
            Assert.NotNull(sheets["Sheet.Document:1"]);

            File.Delete(entries);
            Assert.Empty(COM.GetRunningObjects());
        }
        finally
        {
            // Cleared in finally so that a failed assertion does not leave the variable set for
            // later tests.
            Environment.SetEnvironmentVariable("ROT_ENTRIES", null);
            File.Delete(entries);
        }
    }
}
