using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace XXEngine.Net
{
	/// <summary>
	/// The connection to the game's server. A packet on the wire is a 4-byte length of what
	/// follows, a 4-byte id and the data, little-endian. While blocking is on, sending a packet
	/// whose id is on the block list holds back every other packet until the server answers or
	/// the block time has passed.
	/// </summary>
	public class SNetMgr
	{
		public static Action<SReadPacket> ReceiveCallBack;

		static string serverIp;
		static string ip;
		static int port;
		static TcpClient client;
		static bool block;
		static bool blocked;
		static DateTime blockStart;
		static float blockTime = float.PositiveInfinity;
		static readonly HashSet<int> blockIds = new HashSet<int>();

		public static void Init(string ip)
		{
			serverIp = ip;
		}

		public static void SetBlock(bool block)
		{
			SNetMgr.block = block;
			blocked = blocked && block;
		}

		public static void SetBlockTime(float time)
		{
			blockTime = time;
		}

		public static void AddBlockMesg(int[] blockids)
		{
			blockIds.UnionWith(blockids);
		}

		public static void Connect(string ip, int port, Action callBack)
		{
			Disconnect();
			SNetMgr.ip = ip ?? serverIp;
			SNetMgr.port = port;
			client = new TcpClient();
			Run(client, SNetMgr.ip, port, callBack);
		}

		public static void ReConnect(Action action)
		{
			Connect(ip, port, action);
		}

		public static void Disconnect()
		{
			Interlocked.Exchange(ref client, null)?.Close();
		}

		public static void SendMessage(SPacket packet)
		{
			TcpClient connection = client;
			if (connection == null || !connection.Connected || packet == null)
			{
				return;
			}
			if (blocked && (DateTime.UtcNow - blockStart).TotalSeconds < blockTime)
			{
				return;
			}
			blocked = block && blockIds.Contains(packet.id);
			blockStart = DateTime.UtcNow;
			byte[] data = packet.data ?? Array.Empty<byte>();
			byte[] bytes = new byte[8 + data.Length];
			BinaryPrimitives.WriteInt32LittleEndian(bytes, 4 + data.Length);
			BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(4), packet.id);
			data.CopyTo(bytes, 8);
			connection.GetStream().Write(bytes);
		}

		// An async void method tells the SynchronizationContext current at Connect when it starts
		// and ends, and runs its continuations, and so both callbacks, on that context.
		static async void Run(TcpClient connection, string ip, int port, Action callBack)
		{
			bool connected = false;
			try
			{
				await connection.ConnectAsync(ip, port);
				connected = true;
				callBack?.Invoke();
				NetworkStream stream = connection.GetStream();
				byte[] head = new byte[8];
				while (true)
				{
					await stream.ReadExactlyAsync(head);
					byte[] data = new byte[BinaryPrimitives.ReadInt32LittleEndian(head) - 4];
					await stream.ReadExactlyAsync(data);
					blocked = false;
					ReceiveCallBack?.Invoke(new SReadPacket(BinaryPrimitives.ReadInt32LittleEndian(head.AsSpan(4)), data));
				}
			}
			catch (Exception e)
			{
				// After Disconnect or a new Connect, which may come from another thread, this
				// connection ends silently.
				if (Interlocked.CompareExchange(ref client, null, connection) == connection)
				{
					connection.Close();
					Console.Error.WriteLine("SNetMgr: {0} {1}:{2}: {3}", connected ? "lost the connection to" : "cannot connect to",
						ip, port, e.Message);
				}
			}
		}
	}
}
