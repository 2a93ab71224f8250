// Stand-in for UniRx: ObservableWWW and the operators Client uses, handing on to System.Reactive; every callback reaches the subscriber on the frame-loop thread.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;
using UnityEngine;

namespace UniRx
{
	public static class ObservableWWW
	{
		// The default handler goes through the proxy named by http_proxy, if any.
		static readonly HttpClient http = new HttpClient();

		// Cold: each subscription posts the form once, then emits the answer's body and completes.
		public static IObservable<string> Post(string url, WWWForm form)
		{
			byte[] body = form.data;
			return Observable.FromAsync(async cancel =>
			{
				var content = new ByteArrayContent(body);
				content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				using (var res = await http.PostAsync(url, content, cancel))
				{
					res.EnsureSuccessStatusCode();
					return await res.Content.ReadAsStringAsync(cancel);
				}
			}).ObserveOn(FrameLoop.Context);
		}
	}

	public static class Operators
	{
		public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Observable.Timeout(source, dueTime).ObserveOn(FrameLoop.Context);
		}

		// Each error goes to onError; while retries are left the source is subscribed again after the delay,
		// and the last error goes on to the subscriber.
		public static IObservable<T> OnErrorRetry<T>(this IObservable<T> source, Action<Exception> onError, int retryCount, TimeSpan delay)
		{
			return Observable.Defer(() =>
			{
				int left = retryCount;
				IObservable<T> attempt = null;
				attempt = source.ObserveOn(FrameLoop.Context).Catch((Exception ex) =>
				{
					onError(ex);
					return left-- > 0 ? attempt.DelaySubscription(delay) : Observable.Throw<T>(ex);
				});
				return attempt;
			});
		}
	}
}

namespace UniRx.Async
{
	// Only named by a using directive.
	public struct UniTask { }
}
