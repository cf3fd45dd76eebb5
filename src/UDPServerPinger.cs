/*
 * Measures round-trip time to a list of UDP hosts read from a config entry, pinging them one at a
 * time and picking the fastest. PingServers opens a socket on an ephemeral port, starts an
 * asynchronous receive, resolves each host on a fixed port and sends the first ping. After that,
 * either a matching reply on the receive callback or a timeout found by Update finishes the
 * current host and sends the next ping. Once every host is done, GetBestHostIndex reports the
 * chosen host.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using System.Text.RegularExpressions;

public class UDPServerPinger {
	private static readonly byte[] PING_DATA = new byte[] { 112 };
	private const double TIMEOUT_MILLISECONDS = 2000.0;
	private const int PORT = 54322;

	private UdpClient udpClient;
	private bool inProgress = false;
	/// <summary>
	/// Never reset, so PingServers does its work only once per instance.
	/// </summary>
	private bool started = false;
	private UdpState state;

	private List<HostData> hosts;
	private HostData bestHost;
	/// <summary>
	/// Position in hosts of the host being pinged, or -1 when none is.
	/// </summary>
	private int index = -1;
	// index and the hosts' state are changed by Update on the main thread and by ReceiveUdpData on the receive thread.
	private readonly object sync = new object();

	private class HostData {
		public string hostName;
		public IPEndPoint endPoint;
		public DateTime startTime;
		public bool finished = false;
		public bool timedOut = false;
		public double roundTripTime = 0;
		public int index = -1;
	}

	public class UdpState {
		public UdpClient ut;
		public IPEndPoint e;

		public const int BufferSize = 1024;
		public byte[] buffer = new byte[BufferSize];
		public int counter = 0;
	}

	public void PingServers() {
		if (inProgress || started) {
			return;
		}
		inProgress = true;
		started = true;

		state = new UdpState();
		udpClient = new UdpClient(0);
		udpClient.BeginReceive(new AsyncCallback(ReceiveUdpData), state);

		Config config = GameContext.Instance.Config;
		hosts = new List<HostData>();
		if (config.isInitialized && config.ContainsCustomKey("match_udp_hosts")) {
			string hostsJSONString = GameContext.Instance.Config.GetCustom("match_udp_hosts");
			JSONObject hostsJSONObj = JSONObject.Create(Regex.Unescape(hostsJSONString));
			if (hostsJSONObj != null) {
				int index = 0;
				foreach (JSONObject host in hostsJSONObj.list) {
					var hostData = new HostData();
					// Counted before resolution, so hosts that fail to resolve are skipped but
					// keep their slot, and indices match the configured list.
					hostData.index = index++;
					hostData.hostName = host.str;
					try {
						hostData.endPoint = MatchNetwork.GetIPEndPointFromHostName(hostData.hostName, PORT, false);
						hosts.Add(hostData);
					} catch (Exception) {
					}
				}
			}
		}

		if (hosts.Count > 0) {
			PingNextServer();
		}
	}

	public void Update(float delta) {
		lock (sync) {
			if (!inProgress || index < 0) {
				return;
			}

			double timeElapsed = (DateTime.Now - hosts[index].startTime).TotalMilliseconds;
			if (timeElapsed >= TIMEOUT_MILLISECONDS) {
				FinishPingingCurrentServer(DateTime.Now, true);
			}
		}
	}

	public int GetBestHostIndex() {
		// Returns 0 while pinging or when no host was usable.
		if (inProgress || bestHost == null) {
			return 0;
		}
		return bestHost.index;
	}

	private void FinishPingingCurrentServer(DateTime time, bool timedOut = false) {
		if (!inProgress) {
			return;
		}
		HostData host = hosts[index];
		host.finished = true;
		// For a timeout this is at least 2000, since Update fires only past that mark.
		host.roundTripTime = (time - host.startTime).TotalMilliseconds;
		host.timedOut = timedOut;

		PingNextServer();
	}

	private void PingNextServer() {
		index++;
		if (index >= hosts.Count) {
			inProgress = false;
			index = -1;
			if (hosts.Count > 0) {
				// Starts from the first host even if it timed out; a later host replaces it only
				// if it replied and was faster, e.g. first timed out at 2003 ms, second replied in
				// 40 ms, so the second wins.
				bestHost = hosts[0];
				for (int i = 0; i < hosts.Count; i++) {
					var host = hosts[i];
					if (!host.timedOut && host.roundTripTime < bestHost.roundTripTime) {
						bestHost = host;
					}
				}
			}
			return;
		}

		Debug.Log("Starting to ping host index: " + index + ", hostname: " + hosts[index].hostName);

		hosts[index].startTime = DateTime.Now;
		udpClient.Send(PING_DATA, PING_DATA.Length, hosts[index].endPoint);
	}

	private void ReceiveUdpData(IAsyncResult result) {
		// Get the data.
		try {
			IPEndPoint e = new IPEndPoint(IPAddress.Any, PORT);
			byte[] bytes = udpClient.EndReceive(result, ref e);

			lock (sync) {
				// Accepts only a one-byte echo of the ping payload from the current host's
				// endpoint, so late replies from earlier hosts are ignored.
				if (index >= 0 && e.Equals(hosts[index].endPoint) && bytes.Length == 1 && bytes[0] == 112) {
					FinishPingingCurrentServer(DateTime.Now, false);
				}
			}

			// Begin receving again.
			udpClient.BeginReceive(new AsyncCallback(ReceiveUdpData), this);
		} catch (Exception ex) {
			Debug.LogError(ex.ToString());
		}
	}
}
