// Stand-in for the game's data server (Data.php): players, their totals and bests, and the world-wide remaining count,
// in memory, on 127.0.0.1. Requests and answers but getKey's use AppEncrypt's cipher with the key and IV that getKey hands out.
//	mono stubs/DataServer/bin/Debug/net48/DataServer.exe PORT [USER PASSWORD]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using LitJson;

public class DataServer {

	public class Player {
		public string nickname, invitationCode;
		public long extermination, maxExtermination;
	}

	public long remaining = 100000000;
	public Dictionary<int, Player> players = new Dictionary<int, Player>();
	static System.Random random = new System.Random();
	string key = Token(32), iv = Token(32), authorization;
	HttpListener listener = new HttpListener();

	static void Main(string[] args) {
		Start(int.Parse(args[0]), args.Length > 2 ? args[1] : null, args.Length > 2 ? args[2] : null);
		Console.WriteLine("DataServer on http://127.0.0.1:" + args[0] + "/");
		Thread.Sleep(Timeout.Infinite);
	}

	// Serves on a thread of its own; given a user, a Basic Authorization header must name them and their password.
	public static DataServer Start(int port, string user, string password) {
		DataServer server = new DataServer();
		if (user != null) {
			server.authorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(user + ":" + password));
		}
		server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.listener.Start();
		new Thread(server.Serve) { IsBackground = true }.Start();
		return server;
	}

	static string Token(int length) {
		const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
		char[] token = new char[length];
		for (int i = 0; i < length; i++) { token[i] = chars[random.Next(chars.Length)]; }
		return new string(token);
	}

	void Serve() {
		while (true) {
			HttpListenerContext context = listener.GetContext();
			HttpListenerRequest request = context.Request;
			string action = request.QueryString["action"];
			string auth = request.Headers["Authorization"];
			string answer = "";
			int status = 200;
			if (!request.Url.AbsolutePath.EndsWith("Data.php")) {
				status = 404;
			} else if (authorization != null && auth != null && auth != authorization) {
				status = 401;
			} else {
				try {
					answer = Answer(action, Params(request));
				} catch (Exception e) {
					status = 400;
					answer = e.Message;
				}
			}
			Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " " + status);
			context.Response.StatusCode = status;
			byte[] body = Encoding.UTF8.GetBytes(answer);
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	static string Params(HttpListenerRequest request) {
		string body = new StreamReader(request.InputStream).ReadToEnd();
		foreach (string field in body.Split('&')) {
			string[] pair = field.Split(new char[] { '=' }, 2);
			if (pair.Length == 2 && pair[0] == "params") { return WebUtility.UrlDecode(pair[1]); }
		}
		return "";
	}

	string Answer(string action, string encrypted) {
		if (action == "getKey") { return JsonMapper.ToJson(new { key = key, iv = iv }); }
		string plain = AppEncrypt.DecryptAes256(key, iv, encrypted);
		return AppEncrypt.EncryptAes256(key, iv, Reply(action, plain == "" ? null : JsonMapper.ToObject(plain)));
	}

	string Reply(string action, JsonData request) {
		Player player;
		switch (action) {
		case "entry":
			int id = players.Count + 1;
			player = players[id] = new Player { nickname = (string)request["nickname"], invitationCode = Token(8) };
			return JsonMapper.ToJson(new { userId = id.ToString(), nickname = player.nickname, invitationCode = player.invitationCode });
		case "getUser":
			player = players[(int)request["userId"]];
			return JsonMapper.ToJson(new {
				nickname = player.nickname, invitation_code = player.invitationCode,
				extermination = player.extermination.ToString(), max_extermination = player.maxExtermination.ToString()
			});
		case "getRemainingNum":
			return JsonMapper.ToJson(new { remaining = remaining.ToString() });
		case "setExterminationNum":
			player = players[(int)request["userId"]];
			int caught = (int)request["extermination"];
			player.extermination += caught;
			player.maxExtermination = Math.Max(player.maxExtermination, caught);
			remaining -= caught;
			return JsonMapper.ToJson(new {
				remaining = remaining.ToString(), extermination = player.extermination.ToString(),
				max_extermination = player.maxExtermination.ToString()
			});
		case "getRankingList":
			player = players[(int)request["userId"]];
			return JsonMapper.ToJson(new {
				myRank = 1 + players.Values.Count(p => p.maxExtermination > player.maxExtermination),
				myName = player.nickname, myMax = player.maxExtermination.ToString(),
				list = players.Values.OrderByDescending(p => p.maxExtermination)
					.Select(p => new { nickname = p.nickname, max_extermination = p.maxExtermination.ToString() }).ToArray()
			});
		case "upNickname":
			if (!players.TryGetValue((int)request["userId"], out player)) { return "false"; }
			player.nickname = (string)request["nickname"];
			return "true";
		}
		throw new ArgumentException("unknown action " + action);
	}
}
