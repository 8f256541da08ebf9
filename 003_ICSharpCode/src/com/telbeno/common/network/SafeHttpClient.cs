/*
 * Sends HTTP requests through one shared HttpClient, with a per-attempt timeout and a retry loop,
 * and returns the status code and body text as a tuple. Each attempt builds a new request message,
 * but any multipart content passed in is reused across attempts. A nested guard detaches that
 * content before the message is disposed. Timeouts and HttpRequestException failures are retried,
 * and any other exception is logged and rethrown at once.
 */
using System.Text;
using com.telbeno.common.log;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;

namespace com.telbeno.common.network
{
	public static class SafeHttpClient
	{
		private static readonly ILog logger = LoggerFactory.getLogger(typeof(SafeHttpClient));
		/// <summary>
		/// Created once in the static constructor and shared by every call, so the redirect, cookie
		/// and connection-close settings apply to all requests.
		/// </summary>
		private static readonly HttpClient _client;
		private const int MAXIMUM_RESPONSE_LENGTH_TO_LOG = 1000;

		static SafeHttpClient()
		{
			_client = new HttpClient(new HttpClientHandler
			{
				AllowAutoRedirect = true,
				UseCookies = true
			});
			
			_client.DefaultRequestHeaders.ConnectionClose = true;
			
			ServicePointManager.DnsRefreshTimeout = 10000;
			ServicePointManager.SetTcpKeepAlive(false, 0, 0);
			ServicePointManager.MaxServicePointIdleTime = 5000;
			ServicePointManager.MaxServicePoints = 10;
		}

		public static async Task<Tuple<HttpStatusCode, string>> SendRequestAsync(
			string url,
			HttpMethod method = null,
			string body = null,
			MultipartFormDataContent multiPartContent = null,
			int maxRetries = 3,
			double timeoutMs = 5000,
			double retryBackoffMs = 50)
		{
			method ??= HttpMethod.Get;
			int attempt = 0;
			// Generated once per call, so the log lines of every attempt for the same call share
			// this id.
			Guid requestId = Guid.NewGuid();
			string requestData = body == null ? "" : body;

			while (attempt < maxRetries)
			{
				attempt++;

				try
				{
					using var request = new HttpRequestMessage(method, url);
					// `using var` disposes in reverse order of declaration, so this guard runs
					// before the request is disposed and can detach the shared content first.
					using var sharedContentGuard = new SharedContentGuard(request, multiPartContent);

					if (body != null)
					{
						request.Content = new StringContent(body, Encoding.UTF8, "application/json");
					}

					// If both body and multiPartContent are given, the multipart content replaces
					// the JSON body.
					if (multiPartContent != null)
					{
						request.Content = multiPartContent;
					}

					logger.DEBUG(LogCategory.NETWORK, $"REQUEST id:{requestId} attempt({attempt}/{maxRetries}) {method} {url} - {requestData}");

					//Start measuring request time
					var stopWatch = new Stopwatch();
					stopWatch.Start();
					using var cts = new CancellationTokenSource();

					Task<HttpResponseMessage> task = _client.SendAsync(request, cts.Token);

					Task timeoutTask = Task.Delay(TimeSpan.FromMilliseconds(timeoutMs));

					// Whichever task finishes first decides the outcome; cancelling the token
					// stops the pending send, and the thrown exception is handled by the
					// TaskCanceledException handler below.
					if (await Task.WhenAny(task, timeoutTask) == timeoutTask)
					{
						cts.Cancel();
						throw new TaskCanceledException("Task called due timeout.");
					}

					var response = await task;
					var responseCode = response.StatusCode;
					var responseData = await response.Content.ReadAsStringAsync();
					// Read after the body has been fetched, so the time includes downloading the
					// content.
					var responseTime = stopWatch.ElapsedMilliseconds;

					logger.DEBUG(LogCategory.NETWORK, $"RESPONSE id:{requestId} attempt({attempt}/{maxRetries}) s:{responseCode} t:{responseTime}ms {method} {url} - {responseData}");

					return Tuple.Create(responseCode, responseData);
				}
				catch (TaskCanceledException ex)
				{
					logger.WARNING(LogCategory.NETWORK,
						$"RESPONSE TIMEOUT AFTER {timeoutMs}s id:{requestId} (attempt {attempt}/{maxRetries}) {method} {url} - {requestData}"
					);

					// Timed-out attempts are retried straight away, without the backoff delay used
					// for request errors.
					if (attempt >= maxRetries)
						throw new TimeoutException("Request timed out", ex);
				}
				catch (HttpRequestException ex)
				{
					logger.EXCEPTION(LogCategory.NETWORK, ex,
						$"REQUEST FAILED id:{requestId} (attempt {attempt}/{maxRetries}) {method} {url} - {requestData}");

					if (attempt >= maxRetries)
						throw;

					if (retryBackoffMs > 0)
					{
						// The delay grows linearly: with 50ms it is 50ms after attempt 1 and 100ms
						// after attempt 2.
						var delayMs = retryBackoffMs * attempt;
						logger.DEBUG(LogCategory.NETWORK, $"Retrying in {delayMs}ms...");
						await Task.Delay(TimeSpan.FromMilliseconds(delayMs));
					}
				}
				catch (Exception ex)
				{
					logger.EXCEPTION(LogCategory.NETWORK, ex,
						$"REQUEST FATAL ERROR id:{requestId} (attempt {attempt}/{maxRetries}) {method} {url} - {requestData}");
					throw;
				}
			}

			// Every final attempt either returns or throws, so this point is reached only when
			// maxRetries is zero or negative.
			logger.ERROR(LogCategory.NETWORK,
				$"REQUEST FAILED AFTER ALL RETRIES id:{requestId} (attempt {attempt}/{maxRetries}) {method} {url} - {requestData}");
			
			throw new Exception("Failed after all retries.");
		}

		// Detaches caller-owned content from the message before the message is disposed,
		// so the same content can be sent again on the next attempt.
		private sealed class SharedContentGuard : IDisposable
		{
			private readonly HttpRequestMessage _request;
			private readonly HttpContent _content;

			public SharedContentGuard(HttpRequestMessage request, HttpContent content)
			{
				_request = request;
				_content = content;
			}

			public void Dispose()
			{
				// The guard only clears the content when the request still holds the caller's
				// instance, so a per-attempt StringContent is still disposed together with its
				// request.
				if (_content != null && ReferenceEquals(_request.Content, _content))
					_request.Content = null;
			}
		}

	}


}
