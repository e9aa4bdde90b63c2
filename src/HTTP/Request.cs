/*
 * One HTTP request sent in the background: Send starts it and returns, and the caller polls isDone
 * frame by frame. When it is done, bytes holds the reply body (empty when there was none), status
 * the reply code, and exception an HTTPException for a refused or failed request.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace HTTP
{
	public class Request
	{
		private static readonly HttpClient client = new HttpClient();

		public byte[] bytes = new byte[0];
		public Exception exception;

		private string method;
		private Uri uri;
		private int status;
		private volatile RequestState state = RequestState.Waiting;

		private byte[] body;
		private Dictionary<string, string> headers = new Dictionary<string, string>();

		public Request(string method, string uri, byte[] bytes)
		{
			this.method = method;
			this.uri = new Uri(uri);
			this.body = bytes;
		}

		public bool isDone
		{
			get { return state == RequestState.Done; }
		}

		public void SetHeader(string name, string value)
		{
			headers[name] = value;
		}

		public void Send()
		{
			state = RequestState.Waiting;
			System.Threading.Tasks.Task.Run(new Action(Run));
		}

		private void Run()
		{
			try
			{
				HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), uri);
				if (body != null)
				{
					message.Content = new ByteArrayContent(body);
				}

				foreach (KeyValuePair<string, string> header in headers)
				{
					if (header.Value == null)
						continue;
					// Content headers (Content-Type ...) belong to the body.
					if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
					{
						message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}

				HttpResponseMessage response = client.Send(message);
				state = RequestState.Reading;
				status = (int)response.StatusCode;
				bytes = response.Content.ReadAsByteArrayAsync().Result;

				if (!response.IsSuccessStatusCode)
				{
					exception = new HTTPException(status + " " + response.ReasonPhrase);
				}
			}
			catch (Exception e)
			{
				exception = new HTTPException(e.GetBaseException().Message);
			}

			state = RequestState.Done;
		}
	}
}
