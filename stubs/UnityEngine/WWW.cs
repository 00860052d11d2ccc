// Stands in for Unity's WWW and WWWForm: a real HTTP form post.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public WWWForm() { }
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		readonly int startFrame = EngineLoop.frame;
		string textValue = "", errorValue;

		public WWW(string url, WWWForm form)
		{
			System.Threading.Interlocked.Increment(ref EngineLoop.pendingRequests);
			task = Send(url, form);
		}

		async Task Send(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage reply = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				textValue = await reply.Content.ReadAsStringAsync();
				if (!reply.IsSuccessStatusCode) errorValue = (int)reply.StatusCode + " " + reply.ReasonPhrase;
			}
			catch (Exception e) { errorValue = e.Message; textValue = ""; }
			finally { System.Threading.Interlocked.Decrement(ref EngineLoop.pendingRequests); }
		}

		// As in Unity, a request is never done in the frame that sent it.
		public bool isDone { get { return task.IsCompleted && EngineLoop.frame > startFrame; } }
		public string text { get { return isDone ? textValue : ""; } }
		public string error { get { return isDone ? errorValue : null; } }
		/// <summary>
		/// Disposing does nothing here, unlike Unity, which aborts a request still in flight.
		/// </summary>
		public void Dispose() { }
	}
}

namespace UnityEngine.Networking
{
	internal static class NetworkingNamespace { }
}
