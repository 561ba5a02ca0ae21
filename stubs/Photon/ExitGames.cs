// Stand-in for the Photon client library (ExitGames.Client.Photon): Hashtable, peer traffic statistics, Protocol.Serialize.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ExitGames.Client.Photon
{
	// A missing key reads as null; setting a key adds or overwrites it.
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object v; return TryGetValue(key, out v) ? v : null; }
			set { base[key] = value; }
		}
	}

	public class TrafficStats
	{
		public int TotalPacketCount { get; internal set; }
		public int TotalPacketBytes { get; internal set; }
		public override string ToString() { return string.Format("TotalPacketBytes: {0} TotalPacketCount: {1}", TotalPacketBytes, TotalPacketCount); }
	}

	public class TrafficStatsGameLevel
	{
		public int TotalIncomingMessageCount { get; internal set; }
		public int TotalOutgoingMessageCount { get; internal set; }
		public int TotalMessageCount { get { return TotalIncomingMessageCount + TotalOutgoingMessageCount; } }
		public int LongestDeltaBetweenDispatching { get; internal set; }
		public int LongestDeltaBetweenSending { get; internal set; }
		public int LongestEventCallback { get; internal set; }
		public byte LongestEventCallbackCode { get; internal set; }
		public int LongestOpResponseCallback { get; internal set; }
		public byte LongestOpResponseCallbackOpCode { get; internal set; }
	}

	// The connection to a Photon server. None exists here: no round trip, no resends, no address.
	public class PhotonPeer
	{
		bool statsOn;
		float statsSince, statsRun;

		/// <summary>
		/// Fixed at 0 in this stub, while the Photon peer reports the measured round trip time of
		/// its connection.
		/// </summary>
		public int RoundTripTime { get { return 0; } }
		public int RoundTripTimeVariance { get { return 0; } }
		public int ResentReliableCommands { get { return 0; } }
		/// <summary>
		/// Always empty in this stub, while the Photon peer gives the address of the server it
		/// connects to.
		/// </summary>
		public string ServerAddress { get { return ""; } }
		public TrafficStats TrafficStatsIncoming { get; private set; } = new TrafficStats();
		public TrafficStats TrafficStatsOutgoing { get; private set; } = new TrafficStats();
		public TrafficStatsGameLevel TrafficStatsGameLevel { get; private set; } = new TrafficStatsGameLevel();

		// The statistics clock runs only while enabled.
		public bool TrafficStatsEnabled
		{
			get { return statsOn; }
			set
			{
				if (value == statsOn) return;
				if (value) statsSince = Time.realtimeSinceStartup; else statsRun += Time.realtimeSinceStartup - statsSince;
				statsOn = value;
			}
		}

		/// <summary>
		/// Counts only the time spent enabled since the last reset. For example, 2 s enabled, then
		/// off, then 3 s on again gives 5000.
		/// </summary>
		public long TrafficStatsElapsedMs
		{
			get { return (long)((statsRun + (statsOn ? Time.realtimeSinceStartup - statsSince : 0f)) * 1000f); }
		}

		public void TrafficStatsReset()
		{
			TrafficStatsIncoming = new TrafficStats();
			TrafficStatsOutgoing = new TrafficStats();
			TrafficStatsGameLevel = new TrafficStatsGameLevel();
			statsRun = 0f;
			statsSince = Time.realtimeSinceStartup;
		}

		// One outgoing message of the given size (counted while statistics are enabled).
		internal void CountOutgoing(int bytes)
		{
			if (!statsOn) return;
			TrafficStatsOutgoing.TotalPacketCount++;
			TrafficStatsOutgoing.TotalPacketBytes += bytes;
			TrafficStatsGameLevel.TotalOutgoingMessageCount++;
		}
	}

	public class Protocol
	{
		// Writes the value with a type code each (arrays and tables element by element).
		public static byte[] Serialize(object obj)
		{
			MemoryStream ms = new MemoryStream();
			using (BinaryWriter w = new BinaryWriter(ms)) Write(w, obj);
			return ms.ToArray();
		}

		static void Write(BinaryWriter w, object o)
		{
			switch (o)
			{
				case null: w.Write((byte)'*'); break;
				case bool v: w.Write((byte)'o'); w.Write(v); break;
				case byte v: w.Write((byte)'b'); w.Write(v); break;
				case short v: w.Write((byte)'k'); w.Write(v); break;
				case int v: w.Write((byte)'i'); w.Write(v); break;
				case long v: w.Write((byte)'l'); w.Write(v); break;
				case float v: w.Write((byte)'f'); w.Write(v); break;
				case double v: w.Write((byte)'d'); w.Write(v); break;
				case string v: w.Write((byte)'s'); w.Write(v); break;
				case Enum v: w.Write((byte)'i'); w.Write(Convert.ToInt32(v)); break;
				case Vector3 v: w.Write((byte)'V'); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
				case Vector2 v: w.Write((byte)'W'); w.Write(v.x); w.Write(v.y); break;
				case Quaternion v: w.Write((byte)'Q'); w.Write(v.w); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
				case global::PhotonPlayer v: w.Write((byte)'P'); w.Write(v.ID); break;
				case IDictionary v:
					w.Write((byte)'h'); w.Write((short)v.Count);
					foreach (DictionaryEntry e in v) { Write(w, e.Key); Write(w, e.Value); }
					break;
				case IList v:
					w.Write((byte)'y'); w.Write((short)v.Count);
					foreach (object e in v) Write(w, e);
					break;
				default: w.Write((byte)'s'); w.Write(o.ToString()); break;
			}
		}
	}
}
