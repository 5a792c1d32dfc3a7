// Stand-in for the online word race's game server, which is not rebuilt here: one small program that
// keeps users, armies, houses, rooms, plans, PKs and coins in memory and answers the program's requests
// from that state. Listens on 127.0.0.1 only. Protocol: PROTOCOL.md beside this file.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace RaceServer
{
	public sealed class Server
	{
		sealed class User
		{
			public string Id, Name, Army = "", House = "", Room = "", Day = "";
			public long Coins, Inbox, TipTotal, PkTotal;
			public List<(string Day, int Words)> Plans = new List<(string, int)>();
			public List<(string Target, int Words, string Day)> Pks = new List<(string, int, string)>();
		}

		// An army, or a house (Number is its room number).
		sealed class Group
		{
			public string Id, Name, Owner, Password = "";
			public int Number;
		}

		readonly object gate = new object();
		readonly Dictionary<string, User> users = new Dictionary<string, User>();
		readonly Dictionary<string, Group> armies = new Dictionary<string, Group>();
		readonly Dictionary<string, Group> houses = new Dictionary<string, Group>();
		readonly HttpListener listener = new HttpListener();
		int lastRoom;

		public Server(string prefix)
		{
			if (!new Uri(prefix).IsLoopback)
			{
				throw new ArgumentException("listens on 127.0.0.1 only", nameof(prefix));
			}
			listener.Prefixes.Add(prefix);
		}

		public void Start()
		{
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "RaceServer" }.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context = null;
				try
				{
					context = listener.GetContext();
					string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
					byte[] answer = Encoding.UTF8.GetBytes(Handle(HttpUtility.ParseQueryString(body, Encoding.UTF8)));
					context.Response.ContentType = "text/plain; charset=utf-8";
					context.Response.OutputStream.Write(answer, 0, answer.Length);
					context.Response.Close();
				}
				catch (Exception error)
				{
					if (context != null)
					{
						Console.Error.WriteLine(error.Message);
						context.Response.Abort();
					}
				}
			}
		}

		// Line 1 the message, then coins=, army=, house=, room=, tiptotal=, pktotal= and any list rows.
		public string Handle(NameValueCollection form)
		{
			string uid = (form["uid"] ?? "").Trim();
			if (uid == "" || uid == "0")
			{
				return "请先登录\n";
			}
			lock (gate)
			{
				User me = Get(uid);
				string name = Clean(form["name"]);
				me.Name = name != "" ? name : me.Name;
				me.Coins = long.TryParse(form["coins"], out long coins) ? coins : me.Coins;
				me.Coins += me.Inbox;	// tips received since this client last reported its balance
				me.Inbox = 0;
				var rows = new List<string>();
				string[] a = Enumerable.Range(0, 6).Select(i => (form["a" + i] ?? "").Trim()).ToArray();
				var answer = new StringBuilder(Apply(me, a, rows) + "\n");
				answer.Append("coins=" + me.Coins + "\n");
				answer.Append("army=" + (me.Army == "" ? "" : me.Army + "|" + armies[me.Army].Name) + "\n");
				answer.Append("house=" + (me.House == "" ? "" : me.House + "|" + houses[me.House].Name) + "\n");
				answer.Append("room=" + (me.Room == "" ? "" : me.Room + "|" + houses[me.Room].Number) + "\n");
				answer.Append("tiptotal=" + me.TipTotal + "\npktotal=" + me.PkTotal + "\n");
				rows.ForEach(row => answer.Append(row + "\n"));
				return answer.ToString();
			}
		}

		string Apply(User me, string[] a, List<string> rows)
		{
			string command = a[0].StartsWith("pinzi_") ? a[0].Substring(6) : "";
			string today = DateTime.Today.ToString("yyyy-MM-dd");
			if (command.StartsWith("army_") || command.StartsWith("house_"))
			{
				return GroupCommand(me, command.StartsWith("army_"), command.Substring(command.IndexOf('_') + 1), a);
			}
			if (command == "room_in")
			{
				houses.TryGetValue(a[1], out Group house);
				return Try(me, house == null ? "房间不存在" : null, 0, () => me.Room = house.Id, "已经进入" + house?.Number + "号房间");
			}
			if (command == "room_out")
			{
				return Try(me, me.Room == "" ? "您不在房间里" : null, 0, () => me.Room = "", "已离开房间");
			}
			if (command.StartsWith("pk_add_"))
			{
				int.TryParse(a[5], out int words);
				string refusal = a[4] == me.Id ? "不能和自己PK" : a[4] == "" || words <= 0 ? "PK对象或字数不对" : null;
				return Try(me, refusal, words > 10000 ? 200000 : 10000, () => me.Pks.Add((a[4], words, today)), "已向" + (a[3] == "" ? a[4] : a[3]) + "发起" + words + "字PK");
			}
			if (command.StartsWith("pk_jinbi_"))
			{
				long.TryParse(a[5], out long pot);
				string refusal = pot <= 0 ? "金币数不对" : me.PkTotal + pot > 50000000 ? "今日PK金币已达上限" : null;
				return Try(me, refusal, pot, () => me.PkTotal += pot, "PK金币已加" + pot);
			}
			if (command.StartsWith("plan_add_"))
			{
				int.TryParse(a[4], out int words);
				string tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
				return Try(me, words <= 0 ? "字数不对" : null, words * 20L + 1000, () => me.Plans.Add((tomorrow, words)), "挖坑成功，明天进坑" + words + "字");
			}
			if (command.StartsWith("dashang_"))
			{
				long.TryParse(command.Substring(8).Split('_')[0], out long tip);
				long total = me.TipTotal + tip;
				long tax = total > 10000000 ? tip : tip * (total > 5000000 ? 50 : total > 4000000 ? 40 : total > 3000000 ? 30 : total > 2000000 ? 20 : 0) / 100;
				string refusal = a[3] == me.Id ? "不能打赏自己" : a[3] == "" || a[3] == "0" || tip <= 0 ? "打赏对象或金额不对" : total > 20000000 ? "今日打赏已达上限" : null;
				return Try(me, refusal, tip + tax, () =>
				{
					me.TipTotal = total;
					Get(a[3]).Inbox += tip;
				}, "已打赏" + tip + "金币" + (tax > 0 ? "，扣税" + tax + "金币" : ""));
			}
			if (command == "list")
			{
				bool typed = a[1].Length >= 7 && a[1].StartsWith("seach") && a[1][6] == '_';
				string kinds = typed ? a[1].Substring(5, 1) : "123", key = typed ? a[1].Substring(7) : a[1];
				if (kinds.Contains("1"))
				{
					rows.AddRange(users.Values.Where(u => u.Name.Contains(key)).OrderBy(u => u.Id, StringComparer.Ordinal)
						.Select(u => "user=" + u.Id + "|" + u.Name + "|" + (u.Plans.Count == 0 ? 0 : u.Plans.Last().Words)));
				}
				if (kinds.Contains("2"))
				{
					rows.AddRange(armies.Values.Where(g => g.Name.Contains(key)).OrderBy(g => g.Id, StringComparer.Ordinal)
						.Select(g => "armyrow=" + g.Id + "|" + g.Name + "|" + users[g.Owner].Name + "|" + g.Password + "|" + users.Values.Count(u => u.Army == g.Id)));
				}
				if (kinds.Contains("3"))
				{
					rows.AddRange(houses.Values.Where(g => g.Name.Contains(key)).OrderBy(g => g.Number)
						.Select(g => "houserow=" + g.Id + "|" + g.Name + "|" + users[g.Owner].Name + "|" + g.Password + "|" + g.Number));
				}
				return rows.Count == 0 ? "没有找到" : "";
			}
			if (command == "nicheng")
			{
				string name = Clean(a[2]);
				return Try(me, name == "" ? "昵称不能为空" : null, 0, () => me.Name = name, "昵称已改为" + name);
			}
			return "未知请求：" + Clean(a[0]);
		}

		// add_UID|NAME, lock_PWD, Nolock, del, name, and for armies into; a[1] is the army's or house's id.
		string GroupCommand(User me, bool army, string command, string[] a)
		{
			var all = army ? armies : houses;
			string word = army ? "战队" : "房间";
			if (command.StartsWith("add_"))
			{
				string name = Clean(command.Contains("|") ? command.Substring(command.IndexOf('|') + 1) : a[2]);
				string refusal = name == "" ? word + "名称不能为空" : (army ? me.Army : me.House) != "" || all.ContainsKey(me.Id) ? (army ? "您已经在战队里" : "您已经有房间") : null;
				return Try(me, refusal, 1000000, () =>
				{
					all[me.Id] = new Group { Id = me.Id, Name = name, Owner = me.Id, Number = army ? 0 : ++lastRoom };
					me.Army = army ? me.Id : me.Army;
					me.House = army ? me.House : me.Id;
				}, word + "已建立");
			}
			all.TryGetValue(a[1], out Group group);
			if (army && command == "into")
			{
				string refusal = group == null ? "战队不存在" : me.Army == group.Id ? "您已经在这个战队里" : me.Army != "" && armies[me.Army].Owner == me.Id ? "队长不能加入别的战队" : null;
				return Try(me, refusal, 0, () => me.Army = group.Id, "已加入战队" + group?.Name);
			}
			string verb = command.StartsWith("lock_") ? "锁定" : command == "Nolock" ? "解锁" : command == "del" ? (army ? "解散" : "拆除") : command == "name" ? "改名" : null;
			string password = Clean(a[5] != "" ? a[5] : command.StartsWith("lock_") ? command.Substring(5) : ""), name2 = Clean(a[2]);
			string refused = verb == null ? "未知请求：" + Clean(a[0]) : group == null ? word + "不存在" : group.Owner != me.Id ? "只有" + (army ? "队长" : "房主") + "才能" + verb + word : null;
			if (refused != null)
			{
				return refused;
			}
			switch (verb)
			{
				case "锁定":
					return Try(me, password == "" || password == "0" ? "密码不能为空或0" : null, 100000, () => group.Password = password, word + "已锁定");
				case "解锁":
					return Try(me, group.Password == "" ? word + "没有锁定" : null, 100000, () => group.Password = "", word + "已解锁");
				case "改名":
					return Try(me, name2 == "" ? word + "名称不能为空" : null, 0, () => group.Name = name2, word + "已改名为" + name2);
			}
			foreach (User user in users.Values)
			{
				user.Army = army && user.Army == group.Id ? "" : user.Army;
				user.Room = !army && user.Room == group.Id ? "" : user.Room;
			}
			me.House = army ? me.House : "";
			all.Remove(group.Id);
			return word + (army ? "已解散" : "已拆除");
		}

		// Refused: the reason, or 金币不足 when the cost cannot be paid; otherwise pays, acts and answers done.
		static string Try(User me, string refusal, long cost, Action act, string done)
		{
			if (refusal != null || me.Coins < cost)
			{
				return refusal ?? "金币不足";
			}
			me.Coins -= cost;
			act();
			return done;
		}

		User Get(string id)
		{
			if (!users.TryGetValue(id, out User user))
			{
				users[id] = user = new User { Id = id, Name = id };
			}
			string today = DateTime.Today.ToString("yyyy-MM-dd");
			if (user.Day != today)
			{
				user.Day = today;
				user.TipTotal = user.PkTotal = 0;
			}
			return user;
		}

		static string Clean(string text)
		{
			return (text ?? "").Replace("|", "").Replace("\r", "").Replace("\n", "").Trim();
		}

		static void Main(string[] args)
		{
			string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8765/";
			var server = new Server(prefix);
			server.Start();
			Console.WriteLine("RaceServer on " + prefix + " (Enter stops it)");
			var clock = Stopwatch.StartNew();
			if (Console.In.ReadLine() == null && clock.ElapsedMilliseconds < 1000)
			{
				Thread.Sleep(Timeout.Infinite);	// stdin ended at once (/dev/null, a background job): serve until killed
			}
			server.Stop();
		}
	}
}
