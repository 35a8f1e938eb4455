// Stand-in for the game's server (games.example/System/...), which can't be had here: an HttpListener on this
// machine, reached as an HTTP proxy (http_proxy), that answers each script in the form that Menus parses,
// from what it is sent and what it keeps in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

public class GameServer
{
	private class Report
	{
		public int Number;
		public NameValueCollection Fields;
	}
	
	public const int Gift = 10;
	
	private HttpListener Listener = new HttpListener();
	private System.Random Generator = new System.Random();
	private Dictionary<string, string> Codes = new Dictionary<string, string>();
	private HashSet<string> Friends = new HashSet<string>();
	private Dictionary<string, int> Gifts = new Dictionary<string, int>();
	private Dictionary<string, DateTime> Claims = new Dictionary<string, DateTime>();
	private Dictionary<string, Dictionary<string, KeyValuePair<string, int>>> Boards = new Dictionary<string, Dictionary<string, KeyValuePair<string, int>>>();
	private List<Report> Reports = new List<Report>();
	
	public GameServer (int Port)
	{
		Listener.Prefixes.Add("http://*:" + Port + "/");
	}
	
	public void Start ()
	{
		Listener.Start();
		Listener.BeginGetContext(Received, null);
	}
	
	public void Stop ()
	{
		Listener.Close();
	}
	
	private void Received (IAsyncResult Result)
	{
		HttpListenerContext Context;
		
		try
		{
			Context = Listener.EndGetContext(Result);
			Listener.BeginGetContext(Received, null);
		}
		catch (Exception)
		{
			return; // stopped
		}
		
		NameValueCollection Fields = HttpUtility.ParseQueryString(Context.Request.Url.Query);
		if (Context.Request.HasEntityBody)
			Fields.Add(HttpUtility.ParseQueryString(new StreamReader(Context.Request.InputStream).ReadToEnd()));
		
		int Status = 200;
		string Answer;
		
		lock (this)
			Answer = Answering(Context.Request.Url.AbsolutePath.Split('/').Last(), Fields, ref Status);
		
		byte[] Body = Encoding.UTF8.GetBytes(Answer);
		Context.Response.StatusCode = Status;
		Context.Response.OutputStream.Write(Body, 0, Body.Length);
		Context.Response.Close();
	}
	
	private string Answering (string Script, NameValueCollection Fields, ref int Status)
	{
		string Device = Fields["tag"];
		
		switch (Script)
		{
			case "checkUnlocks.php":
				if (Gifts.GetValueOrDefault(Device) > 0)
				{
					Gifts[Device] -= 1;
					return "6:" + Gift;
				}
				
				if (!Codes.ContainsKey(Device))
					Codes[Device] = NewCode();
				
				return "1:" + Codes[Device] + ":";
			
			case "friends.php":
				string Code = Fields["code"];
				int Sum = Code.Sum(Letter => (int)Letter);
				if (Fields["vcode"] != ((Device.Length + 2) * 3 + (Sum + 3) * (Sum + 5) + 1).ToString()) break;
				
				string Owner = Codes.FirstOrDefault(Pair => Pair.Value == Code).Key;
				if (Owner == null) return "2";
				if (Owner == Device) return "4";
				if (!Friends.Add(string.Join(",", new[] { Device, Owner }.OrderBy(Name => Name, StringComparer.Ordinal)))) return "3";
				
				Gifts[Owner] = Gifts.GetValueOrDefault(Owner) + 1;
				return "1";
			
			case "claiming.php":
				int Length = WebUtility.UrlEncode(Device).Length;
				if (Fields["vcode"] != ((Length + 2) * (Length + 5) * (Length + 1)).ToString()) break;
				
				if (Claims.ContainsKey(Device) && DateTime.Now < Claims[Device].AddHours(1)) return "0";
				
				Claims[Device] = DateTime.Now;
				return "1";
			
			case "Soards.php":
				int Game = Fields["game"].Length;
				int Category = int.Parse(Fields["cat"]);
				int Score = int.Parse(Fields["score"]);
				if (Fields["vcode"] != ((Device.Length + 32) * 3 + ((Game + 7) * (Game + 2) * (Category + 4)) + (Category + 9) * (Score + 31)).ToString()) break;
				
				Board(Fields["game"], Fields["cat"])[Fields["uID"]] = new KeyValuePair<string, int>(Device, Score);
				return "1";
			
			case "Boards.php":
				return Scores(Board(Fields["game"], Fields["cat"]), Fields["uID"]);
			
			case "GameReport.php":
				Reports.Add(new Report { Number = Reports.Count + 1, Fields = Fields });
				return "1";
			
			case "GameRetrieve.php":
				return Retrieve(Fields, ref Status);
			
			default:
				Status = 404;
				return "";
		}
		
		Status = 403; // a wrong verification code
		return "";
	}
	
	private string NewCode ()
	{
		string Code;
		
		do
			Code = new string(Enumerable.Range(0, 6).Select(i => "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789"[Generator.Next(36)]).ToArray());
		while (Codes.ContainsValue(Code));
		
		return Code;
	}
	
	private Dictionary<string, KeyValuePair<string, int>> Board (string Game, string Category)
	{
		string Key = Game + "/" + Category;
		
		if (!Boards.ContainsKey(Key))
			Boards[Key] = new Dictionary<string, KeyValuePair<string, int>>();
		
		return Boards[Key];
	}
	
	// TOP:AROUND:RANK, the ten best, then from six places above the device's to six below, and the place of the first of those
	private string Scores (Dictionary<string, KeyValuePair<string, int>> Scored, string Device)
	{
		List<string> Devices = Scored.Keys.OrderByDescending(Found => Scored[Found].Value).ToList();
		Func<IEnumerable<string>, string> Entries = Found => string.Join(",", Found.Select(Entry => Scored[Entry].Key + "-" + Scored[Entry].Value));
		
		int Rank = Math.Max(Devices.IndexOf(Device) - 6, 0);
		int Count = Devices.Contains(Device) ? Devices.IndexOf(Device) + 7 - Rank : 13;
		
		return Entries(Devices.Take(10)) + ":" + Entries(Devices.Skip(Rank).Take(Count)) + ":" + Rank;
	}
	
	private string Match (Report Found)
	{
		NameValueCollection Fields = Found.Fields;
		return Fields["GameMode"] + "," + Found.Number + "," + Fields["PlayerName"] + "," + -int.Parse(Fields["RandomSeed"])
			+ ",,,," + Fields["MatchPrefix"] + ",,,," + Fields["MatchAction"];
	}
	
	private string Retrieve (NameValueCollection Fields, ref int Status)
	{
		int Opponent = int.Parse(Fields["OpponentDatabaseID"]);
		IEnumerable<Report> Games = Reports.Where(Found => Found.Fields["SystemName"] == Fields["SystemName"]);
		
		if (Opponent == 0)
		{
			Report Newest = Games.LastOrDefault(Found => Found.Fields["DeviceID"] != Fields["DeviceID"] && Found.Fields["GameMode"] == Fields["GameMode"]);
			if (Newest != null) return Match(Newest);
			
			Status = 404;
			return "";
		}
		
		Report Reported = Games.FirstOrDefault(Found => Found.Number == Opponent);
		if (Reported == null) return "";
		
		return string.Join(",,,,,,,,", Games.Where(Found => Found != Reported && Found.Fields["DeviceID"] == Reported.Fields["DeviceID"]).Select(Match));
	}
}
