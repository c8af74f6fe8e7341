// Stand-in for the game's PHP web server: a plain HTTP server on 127.0.0.1 with its accounts in
// memory. It answers each script that the game calls under any /games/<title>/<folder>/ path, from
// the request, in the words the game's client reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
	public class Account
	{
		public string login, password, nickname, countryCode = string.Empty;
		public int xp, status, respawnsWon;
		public bool banned;
	}

	public class Server : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
		public readonly List<string> lobby = new List<string>();
		public string appId = "stand-in-app-id", region = "eu";
		/// <summary>The base address, such as http://127.0.0.1:5123, to set as the game's host.</summary>
		public readonly string url;

		/// <summary>Listens on 127.0.0.1 at the port, or at a free one when it is 0.</summary>
		public Server(int port = 0)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			url = "http://127.0.0.1:" + port;
			listener.Prefixes.Add(url + "/");
			listener.Start();
			Task.Run(serve);
		}

		async Task serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext c;
				try { c = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				string body = new StreamReader(c.Request.InputStream).ReadToEnd();
				var form = body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
					.ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : string.Empty);
				string reply;
				lock (accounts) reply = answer(Path.GetFileName(c.Request.Url.AbsolutePath), form, c.Request.RemoteEndPoint.Address.ToString());
				c.Response.StatusCode = reply == null ? 404 : 200;
				var bytes = Encoding.UTF8.GetBytes(reply ?? "Not Found");
				c.Response.OutputStream.Write(bytes, 0, bytes.Length);
				c.Response.Close();
			}
		}

		string answer(string script, Dictionary<string, string> f, string ip)
		{
			string get(string k) => f.TryGetValue(k, out var v) ? v : string.Empty;
			Account find(string login) => accounts.TryGetValue(login, out var a) ? a : null;
			switch (script)
			{
				case "getPhotonAppIDregion.php": return string.IsNullOrEmpty(appId) ? "noPhotonAppID" : appId + "~" + region;
				case "playerLogin.php": return login(get("formLogin"), get("formPassword"), get("formNickname"), get("guiMode"), ip);
				case "getRank.php":
					var ranked = find(get("loginName"));
					return ranked == null ? "0" : (1 + accounts.Values.Count(a => a.xp > ranked.xp)).ToString();
				case "playerSetCountryCode.php":
					var located = find(get("login"));
					if (located == null) return "noAccount";
					located.countryCode = get("countryCode");
					return "ok";
				case "playerUpdate.php":
					var updated = find(get("login"));
					if (updated == null) return "noAccount";
					updated.respawnsWon += int.TryParse(get("respawnsWon"), out var n) ? n : 0;
					return "ok";
				case "addLobbyPlayer.php":
					lobby.Remove(get("nickname"));
					lobby.Add(get("nickname"));
					return string.Join("~", lobby);
				default: return null;
			}
		}

		/// <summary>A guest is known by its address: its first visit makes its account, later ones log into it.</summary>
		string login(string login, string password, string nickname, string guiMode, string ip)
		{
			if (login == "Guest")
			{
				string ipLogin = "ip" + new string(ip.Where(char.IsLetterOrDigit).ToArray());
				if (!accounts.TryGetValue(ipLogin, out var guest))
				{
					accounts[ipLogin] = new Account { login = ipLogin, password = ipLogin, nickname = "Guest " + (accounts.Count + 1) };
					return "createdIPAccount";
				}
				return guest.banned ? "banned" : guest.login + "~" + guest.xp + "~" + guest.nickname;
			}
			if (login.Length == 0 || password.Length == 0) return "missingLoginOrPass";
			accounts.TryGetValue(login, out var a);
			if (guiMode == "newAccount")
			{
				if (a != null) return "accountAlreadyExists";
				if (accounts.Values.Any(x => x.nickname == nickname)) return "nicknameTaken";
				accounts[login] = new Account { login = login, password = password, nickname = nickname };
				return "createdAccount";
			}
			if (a == null) return "noAccount";
			if (a.banned) return "banned";
			if (a.password != password) return "wrongPassword";
			return a.nickname + "~" + a.xp + "~" + a.status;
		}

		public void Dispose() => listener.Close();
	}
}
