// Stand-in for the engine's web calls (UnityEngine.WWW and WWWForm): a real HTTP GET, or a POST of the form's
// fields, through System.Net.Http in the background, honouring the standard http_proxy setting.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
		
		public void AddField (string Name, string Value) { Fields.Add(new KeyValuePair<string, string>(Name, Value)); }
		public void AddField (string Name, int Value) { AddField(Name, Value.ToString()); }
	}
	
	public class WWW : IDisposable
	{
		public string url;
		public string text = "";
		public string error;
		private Task Request;
		
		// The calls not answered yet, for a host that waits on them
		public static int Pending;
		
		public WWW (string Url, WWWForm Form = null)
		{
			url = Url;
			Request = Send(Form);
		}
		
		public bool isDone { get { return Request.IsCompleted; } }
		
		private async Task Send (WWWForm Form)
		{
			Interlocked.Increment(ref Pending);
			string Proxy = Environment.GetEnvironmentVariable("http_proxy");
			
			try
			{
				using HttpClientHandler Handler = new HttpClientHandler { UseProxy = !String.IsNullOrEmpty(Proxy), Proxy = String.IsNullOrEmpty(Proxy) ? null : new WebProxy(Proxy) };
				using HttpClient Client = new HttpClient(Handler);
				HttpResponseMessage Response = Form == null ? await Client.GetAsync(url) : await Client.PostAsync(url, new FormUrlEncodedContent(Form.Fields));
				text = await Response.Content.ReadAsStringAsync();
				if (!Response.IsSuccessStatusCode) error = (int)Response.StatusCode + " " + Response.ReasonPhrase;
			}
			catch (Exception Failure)
			{
				error = Failure.Message;
			}
			
			Interlocked.Decrement(ref Pending);
		}
		
		public void Dispose () { }
		
		public static string EscapeURL (string Text) { return WebUtility.UrlEncode(Text); }
		public static string UnEscapeURL (string Text) { return WebUtility.UrlDecode(Text); }
	}
}
