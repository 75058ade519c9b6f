using System;
using System.IO;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.system;
using Xunit;
using InputStream = java.io.InputStream;
using OutputStream = java.io.OutputStream;

namespace Program.Tests
{
	// The game's web API against the stand-in server on Config's address.
	public class ServiceTests : IDisposable
	{
		class Service : BririlinBase
		{
			public Service() { instance_ = this; }
			public static void Reset() { instance_ = null; }
			protected override void OnInit() { }
			public override void OnStart() { }
			protected override void OnLoad(InputStream stream) { }
			protected override void OnWrite(OutputStream os) { }
			protected override void OnNewGame(bool take) { }
			protected override void OnLoadGame(InputStream stream) { }
			protected override void OnWriteGame(OutputStream os) { }
			public override void OnSaveGameBegin() { }
			public override void Save() { }
			public override void SaveAll() { }
		}

		readonly GameServer.Server server_ = new GameServer.Server();

		public ServiceTests()
		{
			server_.Start(new Uri(Config.URL_SITE).Port);
		}

		public void Dispose()
		{
			server_.Stop();
			Service.Reset();	// the game's own service comes back at its next boot
		}

		[Fact]
		public void QueryMadeByMakeQueryIsReadBackBySignedServer()
		{
			Service service = new Service();
			service.Init(100, "dev", "api", null, 0, false);
			service.Start();
			string name = "ス キー&=?%+~";
			BririlinBase.Connect("friend/regist_friend.php" + BririlinBase.MakeQuery("name", name) + BririlinBase.MakeQuery("m", "42"));
			GameServer.User user = server_.FindFriend(service.GetFriendId());
			Assert.Equal(name, user.Name);
			Assert.Equal(42, user.Minute);
		}

		[Fact]
		public void ServerRefusalOfOldVersionReachesHttpErrorState()
		{
			Service service = new Service();
			service.Init(99, "dev", "api", null, 0, false);
			Assert.Throws<IOException>(() => service.Start());
			Assert.Equal(103, Http.GetErrorCode());
			Assert.Equal("新しいバージョンをインストールして下さい", Http.GetErrorText());
			Assert.Contains("login.php", Http.GetErrorUrl());
		}

		[Fact]
		public void NoAnswerIsErrorCodeMinusOne()
		{
			Assert.Throws<IOException>(() => Http.Connect("http://127.0.0.1:1/version.php", null, false));	// nothing listens there (a server stopped in this process may still answer on a kept connection)
			Assert.Equal(-1, Http.PopErrorCode());
			Assert.Equal(0, Http.GetErrorCode());
		}
	}
}
