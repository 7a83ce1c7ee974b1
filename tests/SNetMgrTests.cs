/*
 * These tests drive SNetMgr through Lua scripts against a TcpListener on a loopback port that the
 * OS chooses. Each test accepts the script's connection and swaps length-prefixed packets through
 * the Read and Write helpers. The constructor starts the listener before any script runs, so its
 * port can be spliced into the script text. Dispose disconnects, turns blocking off and sets the
 * block time to math.huge, so the next test's script does not inherit these settings. Tests call
 * LuaMgr.Start first, then run follow-up script calls through LuaMgr.luaEnv.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using XXEngine.Lua;

namespace XXEngine.Tests
{
	/// <summary>
	/// Drives SNetMgr from Lua against a server of the test's own on 127.0.0.1.
	/// </summary>
	public class SNetMgrTests : IDisposable
	{
		/// <summary>
		/// Port 0 asks the OS for a free port, which the constructor reads back after Start.
		/// </summary>
		readonly TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		readonly int port;

		public SNetMgrTests()
		{
			server.Start();
			port = ((IPEndPoint)server.LocalEndpoint).Port;
		}

		public void Dispose()
		{
			LuaMgr.luaEnv.DoString(@"
				CS.XXEngine.Net.SNetMgr.Disconnect()
				CS.XXEngine.Net.SNetMgr.SetBlock(false)
				CS.XXEngine.Net.SNetMgr.SetBlockTime(math.huge)");
			server.Stop();
		}

		[Fact]
		public void ScriptConnectsExchangesPacketsReconnectsAndDisconnects()
		{
			// The connect callback sends id 1, and answer replies to every received packet with
			// the id plus one, so writing id 5 must bring back 6.
			LuaMgr.Start(@"
				SNetMgr = CS.XXEngine.Net.SNetMgr
				local function answer(packet) SNetMgr.SendMessage({id = packet.id + 1, data = packet.data}) end
				SNetMgr.ReceiveCallBack = answer
				assert(SNetMgr.ReceiveCallBack == answer)
				SNetMgr.Init('127.0.0.1')
				SNetMgr.Connect(nil, " + port + ", function() SNetMgr.SendMessage({id = 1, data = 'hi'}) end)");
			using (TcpClient peer = Accept())
			{
				Assert.Equal("1 hi", Read(peer));
				Write(peer, 5, "back");
				Assert.Equal("6 back", Read(peer));
			}
			// Connect was given nil as the host, so reaching the listener depends on the address
			// passed to Init. The second Accept takes the new connection that ReConnect opens.
			LuaMgr.luaEnv.DoString("SNetMgr.ReConnect(function() SNetMgr.SendMessage({id = 2, data = 'again'}) end)");
			using (TcpClient peer = Accept())
			{
				Assert.Equal("2 again", Read(peer));
				LuaMgr.luaEnv.DoString("SNetMgr.Disconnect()");
				// A read of 0 bytes means the other side closed the socket, which shows that
				// Disconnect really closed it.
				Assert.Equal(0, peer.GetStream().Read(new byte[1]));
			}
		}

		[Fact]
		public void BlockListedPacketHoldsBackOthersUntilAnswerOrBlockTime()
		{
			LuaMgr.Start(@"
				SNetMgr = CS.XXEngine.Net.SNetMgr
				SNetMgr.SetBlock(true)
				SNetMgr.AddBlockMesg({7})
				SNetMgr.ReceiveCallBack = function(packet) SNetMgr.SendMessage({id = 9, data = 'after'}) end
				SNetMgr.Connect('127.0.0.1', " + port + @", function()
					SNetMgr.SendMessage({id = 7, data = 'wait'})
					SNetMgr.SendMessage({id = 8, data = 'dropped'})
				end)");
			using TcpClient peer = Accept();
			// Id 7 is block-listed, so the 8 sent right after it should never arrive, and the next
			// packet read must be the callback's 9.
			Assert.Equal("7 wait", Read(peer));
			Write(peer, 5, "answer");
			Assert.Equal("9 after", Read(peer));
			// With a block time of 0, the block on 7 ends at once, so this time 8 follows 7.
			LuaMgr.luaEnv.DoString(@"
				SNetMgr.SetBlockTime(0)
				SNetMgr.SendMessage({id = 7, data = 'wait'})
				SNetMgr.SendMessage({id = 8, data = 'sent'})");
			Assert.Equal("7 wait", Read(peer));
			Assert.Equal("8 sent", Read(peer));
		}

		[Fact]
		public void FailuresAreReportedOnceOnStandardErrorAndEndTheConnection()
		{
			StringWriter errors = new StringWriter();
			TextWriter standardError = Console.Error;
			// The synchronized wrapper guards the StringWriter, because SNetMgr may write errors
			// from a thread other than the test's.
			Console.SetError(TextWriter.Synchronized(errors));
			try
			{
				LuaMgr.Start(@"
					SNetMgr = CS.XXEngine.Net.SNetMgr
					SNetMgr.ReceiveCallBack = function(packet) error('bad packet ' .. packet.id) end
					SNetMgr.Connect('127.0.0.1', " + port + ")");
				using (TcpClient peer = Accept())
				{
					Write(peer, 3, "x");
					// The error thrown in the callback must end the connection, which shows up as
					// a 0-byte read.
					Assert.Equal(0, peer.GetStream().Read(new byte[1]));
				}
				// With the listener stopped, the next Connect has to fail.
				server.Stop();
				LuaMgr.luaEnv.DoString("SNetMgr.Connect('127.0.0.1', " + port + ", function() connected = true end)");
				// The failure is reported asynchronously, so the test polls for up to 5000 ms.
				Assert.True(SpinWait.SpinUntil(() => errors.ToString().Contains("cannot connect to 127.0.0.1:" + port), 5000));
				string[] lines = errors.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
				// Exactly two lines means each failure is reported once: one for the lost
				// connection, carrying the Lua error text, and one for the failed connect.
				Assert.Equal(2, lines.Length);
				Assert.Contains("lost the connection to 127.0.0.1:" + port, lines[0]);
				Assert.Contains("bad packet 3", lines[0]);
				// connected stays nil because the connect callback never ran.
				Assert.Null(LuaMgr.luaEnv.DoString("return connected")[0]);
			}
			finally
			{
				Console.SetError(standardError);
			}
		}

		[Fact]
		public void ConnectNeedsANumberPort()
		{
			LuaMgr.Start("");
			Exception e = Assert.ThrowsAny<Exception>(() => LuaMgr.luaEnv.DoString("CS.XXEngine.Net.SNetMgr.Connect('127.0.0.1', 'x')"));
			Assert.Equal("invalid arguments to XXEngine.Net.SNetMgr.Connect!", e.Message);
		}

		TcpClient Accept()
		{
			Task<TcpClient> accept = server.AcceptTcpClientAsync();
			// The 5000 ms limit makes a script that never connects fail the test instead of
			// hanging it.
			Assert.True(accept.Wait(5000), "no connection");
			// This timeout also limits each later Read on this peer.
			accept.Result.ReceiveTimeout = 5000;
			return accept.Result;
		}

		// One packet: a 4-byte length of what follows, a 4-byte id and the data, little-endian.
		static string Read(TcpClient peer)
		{
			byte[] head = new byte[8];
			peer.GetStream().ReadExactly(head);
			// The length field counts the 4-byte id, so the id is subtracted. For example, length
			// 6 with id 1 leaves 2 data bytes, "hi", and the result is "1 hi".
			byte[] data = new byte[BinaryPrimitives.ReadInt32LittleEndian(head) - 4];
			peer.GetStream().ReadExactly(data);
			return BinaryPrimitives.ReadInt32LittleEndian(head.AsSpan(4)) + " " + Encoding.UTF8.GetString(data);
		}

		static void Write(TcpClient peer, int id, string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			byte[] packet = new byte[8 + data.Length];
			// Writing "x" as id 3 sends the length 5, then the id 3, then one data byte.
			BinaryPrimitives.WriteInt32LittleEndian(packet, 4 + data.Length);
			BinaryPrimitives.WriteInt32LittleEndian(packet.AsSpan(4), id);
			data.CopyTo(packet, 8);
			peer.GetStream().Write(packet);
		}
	}
}
