using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The engine is static: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's scene afresh, as the host would, with its output kept
public class Play : IDisposable
{
	protected StringWriter Output = new StringWriter();
	protected GameServer Server;
	protected string Home = Directory.GetCurrentDirectory();
	
	public Play () : this(false)
	{
	}
	
	protected Play (bool Online)
	{
		Console.SetOut(Output);
		
		string Proxy = null;
		
		if (Online)
		{
			TcpListener Free = new TcpListener(IPAddress.Loopback, 0);
			Free.Start();
			int Port = ((IPEndPoint)Free.LocalEndpoint).Port;
			Free.Stop();
			
			Server = new GameServer(Port);
			Server.Start();
			Proxy = "http://127.0.0.1:" + Port;
		}
		
		Environment.SetEnvironmentVariable("http_proxy", Proxy);
		
		PlayerPrefs.DeleteAll();
		Menus.GameMode = 0;
		Menus.IsTutorial = false;
		Menus.MatchAction = "";
		
		Start();
	}
	
	// The scene starts afresh, and the frames run until the start's LoadGame has set the menu up and, online,
	// the device's friend code has come back
	private void Start ()
	{
		Menus.FirstOpen = true;
		Scene.Load();
		Until(() => !Menus.FirstOpen && (Server == null || Saver.Get("code") != ""));
	}
	
	// Another working folder is another device; the scene starts there afresh
	protected void Device (string Folder)
	{
		PlayerPrefs.Save();
		Directory.SetCurrentDirectory(Directory.CreateDirectory(Folder).FullName);
		Start();
	}
	
	// Runs the frames until Done, for 20 seconds at the most
	protected static void Until (Func<bool> Done)
	{
		float End = Time.time + 20;
		while (!Done() && Time.time < End) Host.Frame();
	}
	
	protected static void Run (params string[] Commands)
	{
		foreach (string Command in Commands)
			Scene.Command(Command);
	}
	
	protected static string Text (string Name)
	{
		return Scene.Find(Name).guiText.text;
	}
	
	protected static bool Shown (string Name)
	{
		return Scene.Find(Name).activeInHierarchy;
	}
	
	public void Dispose ()
	{
		Directory.SetCurrentDirectory(Home);
		if (Server != null) Server.Stop();
	}
}
