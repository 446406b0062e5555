/*
 * Checks ServerCore's lookups: Ids by index, Names by key, and the failures on a bad index or a
 * repeated key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyteRio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ServerCoreTests
{
    private static ServerCore ReadIn(String folder)
    {
        // ServerCore reads Data/ServerList.xml relative to the current directory, so the directory
        // is switched for the read and restored even when it throws.
        String before = Environment.CurrentDirectory;
        Environment.CurrentDirectory = folder;
        try { return new ServerCore(); }
        finally { Environment.CurrentDirectory = before; }
    }

    [Fact]
    public void ReadsIdsByIndexAndNamesByKey()
    {
        var core = ReadIn(AppDomain.CurrentDomain.BaseDirectory);
        Assert.Equal(101, core[(Int16)1]);
        Assert.Equal(103, core[(Int16)3]);
        Assert.Equal("Mộc", core["moc"]);
    }

    [Fact]
    public void RejectsAnIndexOutsideTheListAndARepeatedKey()
    {
        var core = ReadIn(AppDomain.CurrentDomain.BaseDirectory);
        // With the shipped list, indexes 1 and 3 resolve but 0 and 4 do not.
        Assert.Throws<KeyNotFoundException>(() => core[(Int16)0]);
        Assert.Throws<KeyNotFoundException>(() => core[(Int16)4]);

        String folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(Path.Combine(folder, "Data"));
        File.WriteAllText(Path.Combine(folder, "Data", "ServerList.xml"),
            "<List><Server><Id>1</Id><Name Key=\"a\">A</Name></Server><Server><Id>2</Id><Name Key=\"a\">B</Name></Server></List>");
        Assert.Throws<ArgumentException>(() => ReadIn(folder));
    }
}
