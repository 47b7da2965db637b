// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient. The proxy setting points
// requests at a local server so the URLs in the scripts stay as written. A coroutine that
// yields a WWW resumes once the response (or the failure) is in.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }
	}

	public class WWW : CustomYieldInstruction
	{
		static HttpClient client;
		static string clientProxy;

		/// <summary>HTTP proxy for every request, e.g. "http://127.0.0.1:8080"; null goes direct.</summary>
		public static string Proxy;

		readonly Task task;

		public string text { get; private set; } = "";
		public string error { get; private set; }

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			task = Send(url, form);
		}

		static HttpClient Client
		{
			get
			{
				if (client == null || clientProxy != Proxy)
				{
					var handler = new HttpClientHandler { UseProxy = Proxy != null };
					if (Proxy != null) handler.Proxy = new WebProxy(Proxy);
					client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
					clientProxy = Proxy;
				}
				return client;
			}
		}

		async Task Send(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage response = form == null
					? await Client.GetAsync(url).ConfigureAwait(false)
					: await Client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
				text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		/// <summary>Waits for the answer, so a coroutine resumes on the frame after the request whatever the frame rate.</summary>
		public override bool keepWaiting { get { return !task.Wait(TimeSpan.FromSeconds(15)); } }
	}
}
