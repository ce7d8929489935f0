/*
 * Pairs a server address with a Unity Ping started at construction so a list of servers can be
 * sorted by latency.
 */
using System;
using System.Net;
using UnityEngine;

namespace MyCode
{
	public class Server : IComparable<Server>
	{

		public IPAddress iP;
		public Ping ping;

		public Server()
		{
		}
		public Server(IPAddress _ip)
		{
			iP = _ip;
			ping = new Ping(_ip.ToString());
		}

		int IComparable<Server>.CompareTo(Server other)
		{
			// Ping.time is negative until a reply arrives; answered servers sort first in
			// ascending time and unanswered ones last, so 30 ms against 50 ms gives -20.
			if (ping.time < 0)
			{
				if (other.ping.time < 0)
				{
					return 0;
				}
				else
				{
					return 10000 - other.ping.time;
				}
			}
			else
			{
				if (other.ping.time < 0)
				{
					return -ping.time - 10000;
				}
				else
				{
					return -(other.ping.time - ping.time);
				}
			}

		}
	}
}
