using System;

public sealed class ConnectionChecker
{
	public ConnectionChecker()
	{
	}

	public static bool IsOnline()
	{
		bool result = false;
		System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
		try
		{
			// Waits at most 3000 ms. Any exception, such as no network stack or an unresolvable
			// host, counts as offline.
			System.Net.NetworkInformation.PingReply pingReply = ping.Send(StringResources.Get(-108790277), 3000);
			result = pingReply.Status == System.Net.NetworkInformation.IPStatus.Success;
		}
		catch
		{
		}
		return result;
	}
}
