// Stand-in for UnityEngine's WWW and WWWForm (a real, synchronous HTTP POST), written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { mFields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public class WWW
	{
		static readonly HttpClient sHttp = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };
		public string text { get; } = "";
		public string error { get; }

		/// <summary>
		/// The request runs and finishes inside the constructor, while Unity's WWW works
		/// asynchronously.
		/// </summary>
		public WWW(string url, WWWForm form)
		{
			try
			{
				using var r = sHttp.Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.mFields) });
				text = new StreamReader(r.Content.ReadAsStream()).ReadToEnd();
				if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception x) { error = x.Message; }
		}
	}
}
