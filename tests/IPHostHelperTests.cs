/*
 * Checks network helpers: port reachability, pings, address rules and server names taken from
 * connection strings.
 */
using System.Net;
using System.Net.Sockets;
using Xunit;
using Yaulw.Net;

public class IPHostHelperTests
{
    [Fact]
    public void ChecksConnectivityToAPort()
    {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        uint port = (uint)((IPEndPoint)listener.LocalEndpoint).Port;
        try
        {
            Assert.True(IPHostHelper.HasConnection());
            Assert.True(IPHostHelper.HasConnectivity(IPAddress.Loopback, port));
            Assert.True(IPHostHelper.HasConnectivity("Data Source=127.0.0.1\\SQL;Initial Catalog=db", port));
            Assert.False(IPHostHelper.HasConnectivity(IPAddress.Loopback, 0));
        }
        finally
        {
            listener.Stop();
        }
        // Once the listener stops, the same port refuses the connection.
        Assert.False(IPHostHelper.HasConnectivity(IPAddress.Loopback, port));
    }

    [Fact]
    public void PingsAHost()
    {
        Assert.Equal(2, IPHostHelper.PingHost("127.0.0.2", 1000, 2));
        Assert.Equal(0, IPHostHelper.PingHost("127.0.0.1", 1000, 2));    // loopback is not a host to ping
    }

    [Fact]
    public void ValidatesAddresses()
    {
        Assert.True(IPHostHelper.IsValidIPv4Address(IPAddress.Parse("10.1.2.3"), false));
        Assert.False(IPHostHelper.IsValidIPv4Address(IPAddress.Loopback, false));
        Assert.True(IPHostHelper.IsValidIPv4Address(IPAddress.Loopback, true));
        Assert.False(IPHostHelper.IsValidIPv4Address(IPAddress.Broadcast, true));
        Assert.False(IPHostHelper.IsValidIPv4Address(IPAddress.IPv6Loopback, true));

        Assert.True(IPHostHelper.IsIPv4AddressInPrivateSubnet(IPAddress.Parse("172.20.0.1")));
        // The 172 private block spans 172.16 to 172.31, so 172.20 is inside it and 172.32 is
        // outside.
        Assert.False(IPHostHelper.IsIPv4AddressInPrivateSubnet(IPAddress.Parse("172.32.0.1")));
        Assert.True(IPHostHelper.IsHostOrIPLocal("127.0.0.1"));
        Assert.False(IPHostHelper.IsHostOrIPLocal("10.1.2.3"));

        IPAddress chosen;
        // A null old address counts as different and the new one is chosen; a null new address
        // does not count as different.
        Assert.True(IPHostHelper.AreIPAddressesDifferent(null, IPAddress.Loopback, out chosen));
        Assert.Equal(IPAddress.Loopback, chosen);
        Assert.False(IPHostHelper.AreIPAddressesDifferent(IPAddress.Loopback, null, out chosen));
        Assert.Equal(new[] { "127.0.0.1" }, IPHostHelper.ConvertIPArrayToStringArray(new[] { IPAddress.Loopback, IPAddress.Any }));
    }

    [Fact]
    public void ReadsServerNamesFromConnectionStrings()
    {
        string connection = "Data Source= srv\\SQLEXPRESS ;Initial Catalog=db;Integrated Security=True";
        Assert.True(IPHostHelper.IsDataBaseConnectionString(connection));
        Assert.False(IPHostHelper.IsDataBaseConnectionString("Data Source=;Initial Catalog=db"));
        Assert.False(IPHostHelper.IsDataBaseConnectionString("Server=srv"));
        // Spaces around the Data Source value are trimmed; text without key=value pairs comes back
        // whole, trimmed.
        Assert.Equal("srv\\SQLEXPRESS", IPHostHelper.GetDataSource(connection));
        Assert.Equal("plain", IPHostHelper.GetDataSource(" plain "));

        // The server name drops an instance after a backslash, a leading \\ with its share path,
        // or a port after a colon.
        Assert.Equal("srv", IPHostHelper.GetServerNameFromAConnectionString(connection));
        Assert.Equal("srv", IPHostHelper.GetServerNameFromADataSource(@"\\srv\share"));
        Assert.Equal("srv", IPHostHelper.GetServerNameFromADataSource("srv:1433"));
        Assert.Equal("", IPHostHelper.GetServerNameFromADataSource(""));
    }
}
