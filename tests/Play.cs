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
		Menus.FirstOpen = true;
		Menus.MatchAction = "";
		
		Scene.Load();
		Host.Run(Online ? 0.7f : 0.2f);
	}
	
	// Another working folder is another device; the scene starts there afresh
	protected void Device (string Folder)
	{
		PlayerPrefs.Save();
		Directory.SetCurrentDirectory(Directory.CreateDirectory(Folder).FullName);
		Scene.Load();
		Host.Run(0.5f);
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
