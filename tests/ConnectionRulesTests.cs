using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObvoVan;
using UnityEngine;
using Xunit;

// The rules and error paths the login and connection jobs rest on.
public class ConnectionRulesTests
{
	const string HOST = "catapult.obvovan.example";
	const string EVENT_DTO = "com.obvovan.catapult.entity.event.EventDTO";

	[Fact]
	public void TcpFramesCarryABigEndianLengthAndZlibBothWaysAndFramesSplitOrJoinedAcrossReadsComeOutWhole()
	{
		using (GameHarness game = new GameHarness())
		using (Peer peer = new Peer())
		{
			Gem.Catapult.ShouldLogEvents = false;  // the big frame isn't printed
			TCPSocket socket = new TCPSocket();
			List<CEventDTO> received = new List<CEventDTO>();
			socket.SignalOnEvent += received.Add;
			socket.Connect(HOST, new[] { peer.Port });
			NetworkStream server = peer.Accept(game);
			Assert.True(game.RunUntil(() => socket.IsConnected));

			// Client to server: the length counts the zlib bytes that follow.
			Assert.True(socket.Publish("Ping", "a value"));
			JObject sent = peer.Read(game, server);
			Assert.Equal("Ping", (string)sent["event"]);
			Assert.Equal("a value", (string)sent["attachment"]);

			// Server to client: a small frame cut inside its length and its body, then the rest of it
			// with a second frame bigger than the socket's 1 KiB reads and its first buffer, and a small
			// third one read into that buffer over the second's bytes.
			string big = string.Concat(Enumerable.Range(0, 120).Select(i => Guid.NewGuid().ToString("N")));
			byte[] first = Peer.Frame(Envelope("First", "one")), second = Peer.Frame(Envelope("Second", big)), third = Peer.Frame(Envelope("Third", "three"));
			Assert.True(second.Length > 2048);
			// Its receive buffer, read to know each piece was taken on its own.
			CByteBuffer buffer = (CByteBuffer)typeof(TCPSocket).GetField("m_receiveBuffer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(socket);
			server.Write(first, 0, 2);
			Assert.True(game.RunUntil(() => buffer.Length == 2));
			server.Write(first, 2, 6);
			Assert.True(game.RunUntil(() => buffer.Length == 4));
			server.Write(first.Skip(8).Concat(second).Concat(third).ToArray());
			Assert.True(game.RunUntil(() => { socket.Update(); return received.Count == 3; }));
			Assert.Equal(new object[] { "one", big, "three" }, received.Select(e => e.Attachment));
			socket.Destroy();
		}
	}

	[Fact]
	public void AConnectThatCompletesAfterItsSocketIsDisconnectedIsIgnored()
	{
		using (GameHarness game = new GameHarness())
		using (Peer peer = new Peer())
		{
			// The connects resolve the host name in the background, so they complete after Disconnect
			// has dropped the socket and its ports.
			List<TCPSocket> sockets = new List<TCPSocket>();
			for (int i = 0; i < 20; i++)
			{
				TCPSocket socket = new TCPSocket();
				socket.Connect(HOST, new[] { peer.Port });
				socket.Disconnect();
				sockets.Add(socket);
			}
			Assert.False(game.RunUntil(() => sockets.Any(s => s.IsConnected), 1));
		}
	}

	[Fact]
	public void CClientMapsVersionAndAuthFailuresToItsConnectResponses()
	{
		using (GameHarness game = new GameHarness())
		using (Peer peer = new Peer())
		{
			// After the start's own Error -> Disconnect -> Init (its Disconnect would close the connection).
			Assert.True(game.RunUntil(() => Gem.FSM.CurrState != null && Gem.FSM.CurrState.Name == "Init"));
			Gem.Catapult.Version = "2.10.0";
			// Versions compare part by part as numbers; a refusal without the server's version counts as older.
			Assert.Equal(CConnectResponse.FAIL_BAD_VERSION_CLIENT_NEWER, Handshake(game, peer, Error(12, "2.9.0"), null));
			Assert.Equal(CConnectResponse.FAIL_BAD_VERSION_CLIENT_OLDER, Handshake(game, peer, Error(12, "2.10.1"), null));
			Assert.Equal(CConnectResponse.FAIL_BAD_VERSION_CLIENT_OLDER, Handshake(game, peer, Error(12, null), null));
			// Auth errors by their type; any other type is a plain auth failure.
			Assert.Equal(CConnectResponse.FAIL_USER_COULDNT_AUTH_INVALID_CREDS, Handshake(game, peer, null, Error(2, null)));
			Assert.Equal(CConnectResponse.FAIL_USER_COULDNT_AUTH_ALREADY_EXISTS, Handshake(game, peer, null, Error(3, null)));
			Assert.Equal(CConnectResponse.FAIL_USER_COULDNT_AUTH_DOESNT_EXIST, Handshake(game, peer, null, Error(4, null)));
			Assert.Equal(CConnectResponse.FAIL_USER_COULDNT_AUTH, Handshake(game, peer, null, Error(1, null)));
			// A session without its user.
			JObject session = new JObject { ["class"] = CConstants.C_EVENT_AUTH_USER_SESSION, ["user"] = null, ["sessionToken"] = "t" };
			Assert.Equal(CConnectResponse.FAIL_BAD_USER, Handshake(game, peer, null, session));
			Assert.False(Gem.Catapult.IsConnected);
		}
	}

	// One connection of CClient to the peer: Connect, then the Version answer (an error, or success),
	// then (after a success) the Auth answer (an error, or the session); returns the response CClient gives.
	static CConnectResponse Handshake(GameHarness game, Peer peer, JObject versionError, JObject authAnswer)
	{
		CConnectResponse response = CConnectResponse.NONE;
		CClient.SignalOnConnectHandler onConnect = r => response = r;
		Gem.Catapult.SignalOnConnect += onConnect;
		Gem.Catapult.Connect(new CConnectParams(CatapultConstants.GAME_ROOT_CONTEXT, HOST, new[] { peer.Port }).AuthUsingSession("Player.1", "token"));
		NetworkStream server = peer.Accept(game);
		Peer.Send(server, Envelope("Connect", new JObject { ["class"] = CConstants.C_SERVER_ENVIRONMENT_DTO, ["currentTimeMs"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }));
		Assert.Equal("Version", (string)peer.Read(game, server)["event"]);
		Peer.Send(server, versionError != null ? Envelope("Version", versionError, false) : Envelope("Version", "production"));
		if (versionError == null)
		{
			Assert.Equal("Auth", (string)peer.Read(game, server)["event"]);
			Peer.Send(server, Envelope("Auth", authAnswer, (string)authAnswer["class"] != CConstants.C_ERROR));
		}
		Assert.True(game.RunUntil(() => response != CConnectResponse.NONE));
		Gem.Catapult.SignalOnConnect -= onConnect;
		return response;
	}

	static JObject Error(int type, string data)
	{
		return new JObject { ["class"] = CConstants.C_ERROR, ["type"] = type, ["message"] = "refused", ["data"] = data };
	}

	[Fact]
	public void TheDeserialiserMakesAttachmentsOfTheirRegisteredClassListsOfThemAndLeavesAnUnknownClassAsJson()
	{
		new CatapultConnection();  // registers the game's server class names, as Main's does
		const string COURSE = "com.obvovan.microgolfmulti.server.model.course.Course";
		JObject miami = new JObject { ["class"] = COURSE, ["key"] = "Course.Miami", ["entryFee"] = 100 };

		Course course = Assert.IsType<Course>(Deserialise(Envelope("E", miami)).Attachment);
		Assert.Equal("Course.Miami", course.Key);
		Assert.Equal(100, course.EntryFee);

		JArray javaList = new JArray("java.util.ArrayList", new JArray(miami, new JObject { ["class"] = COURSE, ["key"] = "Course.Paris" }));
		List<Course> courses = Assert.IsType<List<Course>>(Deserialise(Envelope("E", javaList)).Attachment);
		Assert.Equal(new[] { "Course.Miami", "Course.Paris" }, courses.Select(c => c.Key));

		CEventDTO unknown = Deserialise(Envelope("E", new JObject { ["class"] = "com.example.Unknown", ["key"] = "X.1" }));
		Assert.IsType<JObject>(unknown.Attachment);
		Assert.False(unknown.Validate<Course>(false));
	}

	static CEventDTO Deserialise(JObject envelope)
	{
		return JsonConvert.DeserializeObject<CEventDTO>(envelope.ToString(Formatting.None), new CDTODeserialiser());
	}

	[Fact]
	public void PlayerSaveRoundTripsThroughLocalStorageIsValidNeedsKeyAndTokenAndClearDropsOnlyTheSession()
	{
		using (GameHarness game = new GameHarness())
		{
			PlayerSave save = PlayerSave.Get();
			save.UserKey = "Player.7";
			save.UserGolfUID = 100007;
			save.SessionToken = new string('t', 300);
			save.HasPlayedTuto = true;
			save.Save();
			PlayerSave loaded = Gem.Save.LoadObject<PlayerSave>(PlayerSave.FILE_NAME);
			Assert.Equal(new object[] { "Player.7", 100007L, save.SessionToken, true }, new object[] { loaded.UserKey, loaded.UserGolfUID, loaded.SessionToken, loaded.HasPlayedTuto });
			Assert.True(loaded.IsValid);
			Assert.Null(loaded.FriendKeyToAdd);
			loaded.SessionToken = "";
			Assert.False(loaded.IsValid);
			loaded.SessionToken = "t";
			loaded.UserKey = null;
			Assert.False(loaded.IsValid);

			// Cleared and saved over the longer file: loads cleared, the settings kept.
			save.Clear();
			save.Save();
			loaded = Gem.Save.LoadObject<PlayerSave>(PlayerSave.FILE_NAME);
			Assert.Equal(new object[] { null, -1L, null, true }, new object[] { loaded.UserKey, loaded.UserGolfUID, loaded.SessionToken, loaded.HasPlayedTuto });
			Assert.False(loaded.IsValid);

			// A file that isn't a save: Get starts a new one.
			File.WriteAllText(Path.Combine(game.DataPath, PlayerSave.FILE_NAME), "not a save");
			typeof(PlayerSave).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			PlayerSave fresh = PlayerSave.Get();
			Assert.False(fresh.IsValid);
			Assert.False(fresh.HasPlayedTuto);
		}
	}

	[Fact]
	public void CountryAndLanguageFallBackWhenNullAreCutToTwoAndOnlyTheCountryIsUpperCased()
	{
		using (GameHarness game = new GameHarness())
		{
			Main main = GameHarness.Main;
			foreach ((string given, string kept) in new (string, string)[] { (null, "US"), ("gb", "GB"), ("en1", "EN") })
			{
				main.Country = given;
				Assert.Equal(kept, main.Country);
			}
			foreach ((string given, string kept) in new (string, string)[] { (null, "en"), ("zh-TW", "zh"), ("FRA", "FR") })
			{
				main.Lang = given;
				Assert.Equal(kept, main.Lang);
			}
		}
	}

	[Fact]
	public void AFacebookPermissionCountsAsGrantedOnlyWithTheGraphsGrantedStatus()
	{
		// The graph's answer as Social reads it (Social.cs, _loadPermissions).
		string answer = "{\"permissions\":{\"data\":[{\"status\":\"granted\",\"permission\":\"public_profile\"},{\"status\":\"declined\",\"permission\":\"publish_actions\"},{\"status\":\"granted\",\"permission\":\"user_friends\"}]}}";
		PermissionsManager permissions = new PermissionsManager();
		foreach (object entry in (IList)((IDictionary)((IDictionary)ANMiniJSON.Json.Deserialize(answer))["permissions"])["data"])
			permissions.FromDictionnary((IDictionary)entry);
		Assert.True(permissions.IsGranded(PermissionsManager.SCOPE_USER_FRIENDS));
		Assert.False(permissions.IsGranded("publish_actions"));
		Assert.False(permissions.IsGranded("email"));
	}

	static JObject Envelope(string eventName, JToken attachment, bool success = true)
	{
		return new JObject { ["success"] = success, ["event"] = eventName, ["attachment"] = attachment, ["class"] = EVENT_DTO };
	}

	// A scripted server for the client's socket, on the loopback: frames are [int32 big-endian length]
	// [zlib of UTF-8 JSON], written and read here with .NET's own zlib.
	sealed class Peer : IDisposable
	{
		readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
		readonly List<TcpClient> m_clients = new List<TcpClient>();

		public Peer() { m_listener.Start(); }

		public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

		// The next connection, accepted while the game runs frames (the client connects in a coroutine).
		public NetworkStream Accept(GameHarness game)
		{
			Task<TcpClient> accept = m_listener.AcceptTcpClientAsync();
			Assert.True(game.RunUntil(() => accept.IsCompleted));
			m_clients.Add(accept.Result);
			return accept.Result.GetStream();
		}

		public static byte[] Frame(JObject json)
		{
			MemoryStream zipped = new MemoryStream();
			using (ZLibStream z = new ZLibStream(zipped, CompressionLevel.Optimal, true))
			{
				byte[] utf8 = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
				z.Write(utf8, 0, utf8.Length);
			}
			int len = (int)zipped.Length;
			return new[] { (byte)(len >> 24), (byte)(len >> 16), (byte)(len >> 8), (byte)len }.Concat(zipped.ToArray()).ToArray();
		}

		public static void Send(NetworkStream stream, JObject json)
		{
			byte[] frame = Frame(json);
			stream.Write(frame, 0, frame.Length);
		}

		// The client writes each frame whole, once it has run the frame that sends it.
		public JObject Read(GameHarness game, NetworkStream stream)
		{
			Assert.True(game.RunUntil(() => stream.DataAvailable));
			byte[] head = new byte[4];
			stream.ReadExactly(head, 0, 4);
			byte[] payload = new byte[(head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3]];
			stream.ReadExactly(payload, 0, payload.Length);
			using (StreamReader reader = new StreamReader(new ZLibStream(new MemoryStream(payload), CompressionMode.Decompress), Encoding.UTF8))
				return JObject.Parse(reader.ReadToEnd());
		}

		public void Dispose()
		{
			foreach (TcpClient client in m_clients) client.Close();
			m_listener.Stop();
		}
	}
}
