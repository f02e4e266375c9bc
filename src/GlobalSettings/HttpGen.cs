using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Reflection;


namespace GlobalSettings
{
	/// <summary>
	/// Process-wide singleton that builds web requests with the configured proxy and keeps one
	/// cookie container per managed thread.
	/// </summary>
	public class HttpGen
	{
		private static HttpGen m_instance = null;

		public GlobalInfo GlobalInfo
		{
			get;
			private set;
		}

		private Dictionary<int, CookieContainer> m_cookieContainer = new Dictionary<int, CookieContainer>();

		private HttpGen()
		{
			// This limit is process-wide, so it applies to every connection in the process once
			// the singleton exists.
			System.Net.ServicePointManager.DefaultConnectionLimit = 100;
		}

		public static bool ToggleAllowUnsafeHeaderParsing(bool enable)
		{
			//Get the assembly that contains the internal class
			Assembly webAssembly = Assembly.GetAssembly(typeof(System.Net.Configuration.SettingsSection));
			if (webAssembly != null)
			{
				//Use the assembly in order to get the internal type for the internal class
				Type settingsSectionType = webAssembly.GetType("System.Net.Configuration.SettingsSectionInternal");
				if (settingsSectionType != null)
				{
					//Use the internal static property to get an instance of the internal settings class.
					//If the static instance isn't created already invoking the property will create it for us.
					object anInstance = settingsSectionType.InvokeMember("Section",
						BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.NonPublic, null, null, new object[] { });
					if (anInstance != null)
					{
						//Locate the private bool field that tells the framework is unsafe header parsing should be allowed or not
						FieldInfo fieldInfo = settingsSectionType.GetField("useUnsafeHeaderParsing", BindingFlags.NonPublic | BindingFlags.Instance);
						if (fieldInfo != null)
						{
							fieldInfo.SetValue(anInstance, enable);
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Double-checked lock so that only one instance is created and unsafe header parsing is
		/// switched on once, before the first caller gets it.
		/// </summary>
		public static HttpGen Instance()
		{
			if (m_instance == null)
				lock (typeof(HttpGen))
				{
					if (m_instance == null)
					{
						// Runs before the instance is published, so a caller that takes the
						// unlocked path never gets it with strict header parsing still on.
						ToggleAllowUnsafeHeaderParsing(true);
						m_instance = new HttpGen();
					}
				}
			return m_instance;
		}


		/// <summary>
		/// Entries are keyed by managed thread id and are never removed, so a reused thread id
		/// picks up the earlier thread's cookies.
		/// </summary>
		private CookieContainer GetCookieContainerPerThread()
		{
			int threadId = Thread.CurrentThread.ManagedThreadId;
			lock (typeof(HttpGen))
			{
				if (m_cookieContainer.ContainsKey(threadId) == false)
				{
					m_cookieContainer.Add(threadId, new CookieContainer());
				}
				return m_cookieContainer[threadId];
			}
		}

		public CookieContainer Cookie
		{
			get
			{
				return GetCookieContainerPerThread();
			}
		}

		/// <summary>
		/// Does nothing when this thread has no container yet; otherwise it swaps in an empty one.
		/// </summary>
		public void ClearCookie()
		{
			int threadId = Thread.CurrentThread.ManagedThreadId;

			lock (typeof(HttpGen))
			{
				if (m_cookieContainer.ContainsKey(threadId))
				{
					m_cookieContainer.Remove(threadId);
					m_cookieContainer.Add(threadId, new CookieContainer());
				}
			}
		}

		public void Init(GlobalInfo info)
		{
			GlobalInfo = info;
		}

		public HttpWebRequest CreateRequest(string url)
		{
			HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(url);
			httpWebRequest.CookieContainer = GetCookieContainerPerThread();
			InitProxy(httpWebRequest);

			return httpWebRequest;
		}


		private void InitProxy(HttpWebRequest req)
		{
			// GlobalInfo must be set through Init first, or this throws NullReferenceException.
			if (!String.IsNullOrEmpty(GlobalInfo.m_proxy))
			{
				req.Proxy = new WebProxy(GlobalInfo.m_proxy);

				if (!String.IsNullOrEmpty(GlobalInfo.m_username))
					req.Proxy.Credentials = new NetworkCredential(GlobalInfo.m_username, GlobalInfo.m_password);
			}
		}

		public HttpWebResponse GetResponse(HttpWebRequest req)
		{
            HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
			// Copies the response cookies into the calling thread's container, so call this on the
			// thread that will send the follow-up requests.
			GetCookieContainerPerThread().Add(resp.Cookies);
			return resp;
		}


		public bool UseProxy { get { return !String.IsNullOrEmpty(GlobalInfo.m_proxy); } }


		/// <summary>
		/// Uses a fresh container that holds only the given cookies, so the per-thread cookies are
		/// neither sent nor updated.
		/// </summary>
		public HttpWebRequest CreateRequest(string url, CookieCollection cookieCollection)
		{
			HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(url);
            httpWebRequest.CookieContainer = new CookieContainer();
            httpWebRequest.CookieContainer.Add(cookieCollection);
			InitProxy(httpWebRequest);

			return httpWebRequest;		
		}
	}
}
