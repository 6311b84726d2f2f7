/*
 * Tests Versioning, which parses a version into four parts where "*" matches any value. It also
 * tests comparison, cloning and support checks, reading a file's version, and Versionings for
 * semicolon-separated lists.
 */
using System;
using Xunit;
using Yaulw.Other;

public class VersioningTests
{
    [Fact]
    public void ParsesComparesAndChecksSupport()
    {
        Versioning v = new Versioning("5.0.*");
        // Missing parts are filled with stars: "5.0.*" becomes "5.0.*.*".
        Assert.Equal("5.0.*.*", v.Version);
        // The two stars match any third and fourth parts under 5.0.
        Assert.True(v.IsSupported("5.0.3.1"));
        Assert.False(v.IsSupported("5.1.0.0"));
        Assert.False(new Versioning("5.2").IsSupported("5.1.9"));   // above the asked version
        Assert.True(v.IsSupported(new Version(5, 0)));
        // The major parts are compared first, so 4.0 is greater than 3.9.9.9.
        Assert.True(new Versioning(4, 0).CompareTo(new Versioning(3, 9, 9, 9)) > 0);
        Assert.Equal(0, v.CompareTo(v.Clone()));
    }

    [Fact]
    public void VersionPartsBelowStarAllAreRefused()
    {
        Assert.Throws<ArgumentException>(() => new Versioning(1, -5));
        Assert.Throws<ArgumentException>(() => new Versioning(1, 2, -5));
        Assert.Throws<ArgumentException>(() => new Versioning(1, 2, -5, 0));
        // A single version may not contain a list separator.
        Assert.Throws<ArgumentException>(() => new Versioning("1.0;2.0"));
        Assert.Throws<ArgumentException>(() => new Versioning("1.a"));
        Assert.Equal("*.*.*.*", new Versioning(-1, -1, -1, -1).Version);
    }

    [Fact]
    public void ListsAreSortedAndAnyEntrySupports()
    {
        Versioning[] versions = Versionings.ParseVersions("5.0.1;4.*");
        // The list is sorted ascending: 4.* comes before 5.0.1.
        Assert.Equal(new[] { "4.*.*.*", "5.0.1.*" }, Array.ConvertAll(versions, x => x.Version));
        Assert.True(Versionings.IsSupported("4.*;5.0.1", "5.0.1.7"));
        // 5.0.2 matches neither entry: 4.* needs major 4, and 5.0.1 needs third part 1.
        Assert.False(Versionings.IsSupported("4.*;5.0.1", "5.0.2"));
        // An entry that doesn't parse makes the whole list null rather than throwing.
        Assert.Null(Versionings.ParseVersions("4.x"));
    }

    [Fact]
    public void ReadsAFilesVersion()
    {
        // Reads the library's own assembly file, whose version the test expects to be 1.0.0.0.
        string yaulw = typeof(Versioning).Assembly.Location;
        Versioning fileVersion = Versioning.GetFileVersioning(yaulw);
        Assert.Equal("1.0.0.0", fileVersion.Version);
        Assert.True(Versionings.IsSupportedFile("0.9;1.0", yaulw));
        Assert.Null(Versioning.GetFileVersioning(yaulw + ".missing"));
        // A file that doesn't exist is never supported.
        Assert.False(Versionings.IsSupportedFile("1.0", yaulw + ".missing"));
    }
}
