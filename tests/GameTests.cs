using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using LitJson;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the game as the example joins it, against one data server stand-in on a loopback port.
public class GameTests {

	static readonly int port = FreePort();
	static readonly DataServer server = DataServer.Start(port, "user", "secret");
	StringWriter output = new StringWriter();

	static int FreePort() {
		// Port 0 lets the system pick an unused loopback port; the listener is stopped at once so
		// that DataServer can bind that port.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int free = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return free;
	}

	// The example's set-up on a data folder (a fresh one by default), and the start-up frames that reach Title.
	string Start(string folder = null) {
		Console.SetOut(output);
		Application.persistentDataPath = folder ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		// Application.Start clears every kept flag and destroys every object left by an earlier
		// test, and clears coroutines, so each test begins at the Start level.
		Example.Setup("http://127.0.0.1:" + port + "/");
		Run("frames 10");
		return Application.persistentDataPath;
	}

	void Stage() {
		Start();
		// Seventy frames at 1/30 s are about 2.3 s, which is enough for the fade:
		// ButtonsFadeToTheirScenesWithSoundsAndEachScenesBgm finds no load after 40 frames and
		// Stage loaded after 70.
		Run("click SceneLoadManager GoToStage", "frames 70");
	}

	static void Run(params string[] commands) {
		foreach (string command in commands) { Example.Command(command); }
	}

	// What was seen and heard since the last call.
	string Said() {
		string said = output.ToString();
		output.GetStringBuilder().Clear();
		return said;
	}

	static StartUp startUp { get { return GameObject.Find("Setup").GetComponent<StartUp>(); } }
	/// <summary>
	/// The server runs in this process, so a test can read or change a player's figures directly,
	/// keyed by the userId the game holds.
	/// </summary>
	static DataServer.Player player { get { return server.players[int.Parse(startUp.userId)]; } }
	static GameObject[] Bugs() { return GameObject.FindGameObjectsWithTag("Enemy"); }

	[Fact]
	public void AppEncryptGivesTheRequestBackOnlyWithItsKey() {
		string key = "0123456789abcdefghijklmnopqrstuv", iv = "ABCDEFGHIJKLMNOPQRSTUVWXYZ012345";
		string request = "{\"userId\":7, \"nickname\":\"Ann\"}";
		string encrypted = AppEncrypt.EncryptAes256(key, iv, request);
		Assert.DoesNotContain("Ann", encrypted);
		Assert.Equal(request, AppEncrypt.DecryptAes256(key, iv, encrypted));
		string wrong = null;
		// A key with other letters either throws CryptographicException or decrypts to other text;
		// either way wrong differs from request.
		try { wrong = AppEncrypt.DecryptAes256(key.ToUpper(), iv, encrypted); } catch (CryptographicException) {}
		Assert.NotEqual(request, wrong);
	}

	[Fact]
	public void NewPlayerThenReturningPlayerReachTitleWithTheServersFigures() {
		string folder = Start();
		Assert.Equal(startUp.userId, File.ReadAllText(Path.Combine(folder, "userData.txt")));
		Assert.Equal(server.remaining, startUp.remaining);
		Assert.Contains("LoadLevel Title", Said());
		// These figures change on the server only, so the second Start must fetch them.
		player.nickname = "Ann";
		player.extermination = 30;
		player.maxExtermination = 12;
		string id = startUp.userId;
		// Same folder, so userData.txt is found and the game keeps its id instead of making a new
		// player.
		Start(folder);
		Assert.Equal(id, startUp.userId);
		Assert.Equal("Ann", startUp.nickname);
		Assert.Equal(player.invitationCode, startUp.invitationCode);
		Assert.Equal(30, startUp.extermination);
		Assert.Equal(12, startUp.maxExtermination);
		Assert.Contains("LoadLevel Title", Said());
	}

	[Fact]
	public void ScoreIsSentWhenAboveZero() {
		Start();
		long remaining = server.remaining;
		Run("click Setup ExterminationNumUpdate", "frames 5");
		Assert.Equal(remaining, server.remaining);
		startUp.nowScore = 12;
		Run("click Setup ExterminationNumUpdate", "frames 5");
		Assert.Equal(remaining - 12, server.remaining);
		Assert.Equal(remaining - 12, startUp.remaining);
		Assert.Equal(12, player.maxExtermination);
		Assert.Equal(12, startUp.maxExtermination);
	}

	[Fact]
	public void RankingMatchesTheServer() {
		Start();
		DataServer.Player first = player;
		first.nickname = "Ann";
		first.maxExtermination = 1000;
		// A second fresh folder makes a second player. Rank is 1 plus the players with a higher
		// best, and no other test here sets a best above 12, so only Ann's 1000 beats 999 and Bob
		// ranks 1 + 1 = 2.
		Start();
		player.nickname = "Bob";
		player.maxExtermination = 999;
		Run("click Setup RankingDataRead", "frames 5");
		Assert.Equal(2, startUp.myRank);
		Assert.Equal("Bob", startUp.myName);
		Assert.Equal("999", startUp.myMax);
		Assert.Equal("Ann", (string)startUp.ranking[0]["nickname"]);
		Assert.Equal("1000", (string)startUp.ranking[0]["max_extermination"]);
		Assert.Equal("Bob", (string)startUp.ranking[1]["nickname"]);
		Assert.Equal(server.players.Count, startUp.ranking.Count);
	}

	[Fact]
	public void NewNicknameIsKeptAndLoadsRankingForAKnownPlayerOnly() {
		Start();
		Run("click Setup SetTwitterName Ann Lee", "frames 5");
		Assert.Equal("Ann Lee", player.nickname);
		Assert.Contains("LoadLevel Ranking", Said());
		// The server never gave out this id, so upNickname answers false and no level load
		// follows.
		startUp.userId = "99999";
		Run("click Setup SetTwitterName Bob", "frames 5");
		Assert.DoesNotContain("LoadLevel", Said());
	}

	[Fact]
	public void BasicAuthServesTheRightPasswordOnly() {
		Start();
		requestClass request = GameObject.Find("Setup").GetComponent<requestClass>();
		request.StartCoroutine(request.serverRequest("Data.php?action=getRemainingNum", "", "user", "secret", true));
		Run("frames 3");
		Assert.Equal(server.remaining.ToString(), (string)JsonMapper.ToObject(request.getResult())["remaining"]);
		request.StartCoroutine(request.serverRequest("Data.php?action=getRemainingNum", "", "user", "wrong", true));
		Run("frames 3");
		Assert.Equal("401 Unauthorized", request.getResult());
	}

	[Fact]
	public void ButtonsFadeToTheirScenesWithSoundsAndEachScenesBgm() {
		Start();
		Assert.Contains("TitleSoundManager: play title bgm", Said());
		Run("click SceneLoadManager GoToStage", "frames 40");
		// Forty frames into the fade no level has loaded; thirty more frames reach Stage.
		Assert.DoesNotContain("LoadLevel", Said());
		Run("frames 30");
		string said = Said();
		Assert.Contains("LoadLevel Stage", said);
		Assert.Contains("StageSoundManager: play stage bgm", said);
		Run("click SceneLoadManager GoToResult", "frames 70");
		Assert.Contains("ResultSoundManager: play result bgm", Said());
		Run("click ResultManager Retry", "frames 70");
		said = Said();
		Assert.Contains("ResultSoundManager: play button", said);
		Assert.Contains("LoadLevel Stage", said);
		Run("click SceneLoadManager GoToResult", "frames 70", "click ResultManager BackToTitle", "frames 70");
		Assert.Contains("LoadLevel Title", Said());
	}

	[Fact]
	public void PlayRemovesTheExplanationAndBugsFallEverySpawnInterval() {
		Stage();
		Run("click StageManager Play", "frames 23");
		Assert.Null(GameObject.Find("ExplainPanel"));
		Assert.Null(GameObject.Find("ExplainWindow"));
		// No bug exists after 23 frames and one does after 25, so at 1/30 s a frame the first
		// spawn falls between about 0.77 s and 0.83 s.
		Assert.Empty(Bugs());
		Run("frames 2");
		Assert.Single(Bugs());
		Score.score = 30;
		Run("frames 16");
		Assert.Single(Bugs());
		Assert.True(Bugs()[0].transform.position.y < 9);
		Run("frames 3");
		Assert.Equal(2, Bugs().Length);
		Assert.Equal(0.6f, GameObject.Find("StageManager").GetComponent<StageManager>().SpawnInterval);
		// From 26 caught, a new bug falls at 15 to 20.
		Assert.InRange(Bugs().Max(b => { Vector3 v = b.rigidbody.velocity; return Math.Sqrt(v.x * v.x + v.y * v.y); }), 15, 20);
	}

	[Fact]
	public void DragFromThePlayerCatchesABug() {
		Stage();
		GameObject catcher = GameObject.Find("Player");
		// Screen (500, 600) is world (180 × 5/568, 32 × 5/568) ≈ (1.58, 0.28), off the Player's
		// box at (0, -4.3), so this drag must leave the Player at x 0.
		Run("click StageManager Play", "touch 500 600 Began", "touch 100 80 Moved");
		Assert.Equal(0f, catcher.transform.position.x);
		// Screen (320, 80) is world (0, (80 − 568) × 5/568) ≈ (0, −4.30), which is on the Player,
		// so this touch starts the drag.
		Run("touch 320 80 Began");
		// Follow the lowest bug across the screen: 568 pixels are 5 world units.
		for (int i = 0; i < 150 && Score.score == 0; i++) {
			GameObject lowest = Bugs().OrderBy(b => b.transform.position.y).FirstOrDefault();
			float x = lowest == null ? 0 : lowest.transform.position.x;
			// Inverts ScreenToWorldPoint: world x times 568/5 pixels, counted from the screen
			// centre at 320.
			Run("touch " + (320 + x * 568 / 5) + " 80 Moved");
			Assert.Equal(x, catcher.transform.position.x, 3);
		}
		Run("frames 1");
		Assert.Equal(1, Score.score);
		string said = Said();
		Assert.Contains("StageSoundManager: play score", said);
		Assert.Contains("Score: 1", said);
		Assert.DoesNotContain("play death", said);
		Assert.Equal(1, PlayerPrefs.GetInt("highScore", 0));
	}

	[Fact]
	public void MissStopsTheGameAndFadesToResult() {
		Stage();
		Run("click StageManager Play");
		Assert.Null(GameObject.Find("Flash"));
		// Polls up to 200 frames without draining output, so the Said below still holds the death
		// and stop lines.
		for (int i = 0; i < 200 && !output.ToString().Contains("play death"); i++) { Run("frames 1"); }
		Assert.Contains("StageSoundManager: stop stage bgm", Said());
		Assert.NotNull(GameObject.Find("Flash"));
		Assert.All(Bugs(), b => Assert.Equal(Vector3.zero, b.rigidbody.velocity));
		Run("frames 25");
		Assert.DoesNotContain("LoadLevel", Said());
		Run("frames 45");
		Assert.Contains("LoadLevel Result", Said());
	}

	[Fact]
	public void ResultSendsTheScoreAddsTheTotalAndOffersTweetAndMoreApps() {
		Start();
		long remaining = server.remaining;
		Score.score = 7;
		// A pending level loads at the end of the next frame, so Result is built during the first
		// of these frames.
		Application.LoadLevel("Result");
		Run("frames 5");
		string said = Said();
		Assert.Contains("ResultScore: 7 匹", said);
		Assert.Contains("ResultTotalScore: 7", said);
		Assert.Equal(remaining - 7, server.remaining);
		Score.score = 5;
		Application.LoadLevel("Result");
		Run("frames 5", "click ResultManager MoreApp", "click ResultManager Tweet");
		// The tweet URL in the OpenURL line is escaped, so the caught text is decoded before the
		// Japanese text is matched.
		said = WebUtility.UrlDecode(Said());
		Assert.Contains("ResultTotalScore: 12", said);
		Assert.Equal(12, PlayerPrefs.GetInt("totalSocre", 0));
		Assert.Contains("GameFeat: loadGF", said);
		Assert.Contains("OpenURL http://twitter.com/intent/tweet?text=", said);
		Assert.Contains("5匹捕獲したよ！【最高記録" + Score.highscore + "匹】", said);
		Assert.Contains("あと" + server.remaining + "匹", said);
		// Without the Setup object, loading Result leads back to the Start level.
		UnityEngine.Object.Destroy(GameObject.Find("Setup"));
		Application.LoadLevel("Result");
		Run("frames 2");
		Assert.Contains("LoadLevel Start", Said());
	}
}
