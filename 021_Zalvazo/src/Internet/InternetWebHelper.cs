using System;
using System.Net;
using System.IO;
using System.Text;
using Zalvazo.Singletons;

namespace Zalvazo.Internet
{
    /// <summary>
    /// Holds the address, page title and site icon link found for one web page. IsValid is set only
    /// once the page itself answered a request; icon and title failures leave it true.
    /// </summary>
    public class Url
    {
		// The URL in question
		private string m_url;

		// Location of the favicon represented by the URL in question
		private string m_favIconLink;

		// Web page title
		private string m_pageTitle;

		// Is the assigned URL valid?
		private bool m_validUrl;

		///<summary>Get the address (URL) for this object</summary>
		public string Address { get { return m_url; } }

		///<summary>Get the address (URL) for the favorite icon associated with this object.</summary>
        public string FavIconLink { get { return m_favIconLink; } }

		///<summary>Get the title of the web page assocated with this object</summary>
		public string PageTitle { get { return m_pageTitle; } }

		///<summary>Is this an object with a valid URL in it?</summary>
		public bool IsValid { get { return m_validUrl; } }

		///<summary>Create a new URL object</summary>
        public Url() { }

		/// <summary>
		/// Create a URL object with the supplied URL. 
		/// NOTE: This will cause a block while it attempts to find the server and look up the favicon
		/// </summary>
		/// <param name="url">URL</param>
		public Url(string url)
		{
			// Runs on the calling thread and blocks through the page fetch, the icon fetch and one
			// more existence check on the icon.
			InfoFromUrl(url);
		}

		/// <summary>
		/// Create a URL object asynchronously for the supplied URL. 
		/// </summary>
		/// <param name="url">URL</param>
		public void InfoFromUrlAsync(string url, UrlInfoRequestDelegate reportBackTo)
        {
            // The request is a value type, so this fills a copy that is handed to the queue;
            // changing req after the call does not reach the worker.
            UrlInfoRequest req = default(UrlInfoRequest);
            req.reportInfoTo = reportBackTo;
            req.url = url;

            AsyncInfoRequest.Instance.AddToWorkerQueue(req);
        }

        /// <summary>
        /// Static, so it empties the one shared queue behind every Url instance, not just requests
        /// made by this object.
        /// </summary>
        public static void ClearAsyncQueue()
        {
            AsyncInfoRequest.Instance.ClearWorkerQueue();
        }

		/// <summary>
		/// Attempt to launch the requested URL in the browser.  
		/// If the initial attempt fails and defaultUrl is valid then
		/// that URL is launched
		/// </summary>
		/// <param name="url">Web address to be launched in browser</param>
		/// <param name="defaultUrl">Valid default URL</param>
		/// <returns>True if the requested URL is launched in the browser</returns>
		public static bool Launch(string url, string defaultUrl)
		{
			// Each address is checked with Exists before launch, so every attempt costs up to one
			// web round trip before the browser opens.
			bool urlLaunched = false;

			// The default address is only tried when the requested one is empty, unreachable or
			// fails to start; a launched requested address never falls through to it.
			if (!string.IsNullOrEmpty(url) &&
				Exists(url))
			{
				// try and launch the requested URL
				try
				{
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url));
					urlLaunched = true;
				}
				catch (Exception) { }
			}

			// if the URL failed and default HELP URL is valid ... launch THAT
			if (!urlLaunched
				&& !string.IsNullOrEmpty(defaultUrl)
				&& Exists(defaultUrl))
			{
				// launch the default URL
				try
				{
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(defaultUrl));
					urlLaunched = true;
				}
				catch (Exception) { }
			}

			return urlLaunched;
		}

		/// <summary>
		/// Determines if the supplied URL is a valid address
		/// </summary>
		/// <param name="url">Address to check for existence</param>
		/// <returns>Returns true if the address exists</returns>
		public static bool Exists(string url)
		{
            // Any failure, including a bad address, a timeout or an error status that makes
            // GetResponse throw, is reported as false rather than raised.
            bool exists = false;
            try
            {
                WebRequest request;

                request = WebRequest.Create(url);
                // 3000 ms bounds the wait for this check so a dead host cannot stall callers such
                // as Launch for long.
                request.Timeout = 3000;
                WebResponse response = request.GetResponse();
                response.Close();

                exists = true;
            }
            catch (Exception) { }
				
            return exists;
		}

		/// <summary>
		/// Attempt to load all of the information from the supplied url.  This 
		/// function will attempt to locate the Favorite icon for the web site and
		/// the title of the page contained at that location.
		/// </summary>
		/// <param name="url">Web page address to find</param>
		public void InfoFromUrl(string url)
		{
			// Steps run in a fixed order: read the head section, look for a link rel icon, fall
			// back to /favicon.ico, confirm the icon answers, then pull the title from the same
			// head text. A failure in the first step still lets the later ones run with empty
			// text.
			string pageLine;
			string urlFavLocation = string.Empty;
			System.Xml.XmlDocument xmlHeader = null;
			string pageHeader = string.Empty;
			string originalPageHeader = string.Empty;

			// Make sure the URL is prefixes with "http or https"
			// if not, add http://
			if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
				url = "http://" + url;

			// Create a Web request using the supplied URL
			// then get the response from the URL.
			// Use a stream reader to read the response line by line
			try
			{
				// Set before the request so Address holds the normalised URL even when the fetch
				// fails.
				m_url = url;

                WebRequest request = WebRequest.Create(url);
				WebResponse response = request.GetResponse();
				System.IO.StreamReader stream = new System.IO.StreamReader(response.GetResponseStream());

				StringBuilder header = new StringBuilder();
				StringBuilder originalHeader = new StringBuilder();
                // Marked valid as soon as the response arrives, before any parsing, so parse
                // errors further down do not clear it.
                m_validUrl = true;

				// loop reading in all of the lines from the stream
				bool foundStart = false;
				while (!stream.EndOfStream)
				{
					pageLine = stream.ReadLine();
					string originalLine = pageLine;
					// Lowercased so tag matching is case-insensitive; the original-case text is
					// kept alongside for the icon href and the title.
					pageLine = pageLine.ToLower();

					// look for the start of the header
					if (pageLine.Contains("<head>"))
					{
						foundStart = true;
						// Drops anything before <head> on that line so the buffer starts at the
						// element the XML parser will treat as root.
						originalLine = originalLine.Substring(pageLine.IndexOf("<head>"));
						pageLine = pageLine.Substring(pageLine.IndexOf("<head>"));
					}

					// if we have the start ... start grabbing all the lines and
					// appending them to the StringBuilder header
					if (foundStart)
					{
						header.Append(pageLine);
						originalHeader.Append(originalLine);
					}

					// Look for the end of the header
					// if we have reached the end ... stop processing
					if (pageLine.Contains("</head>"))
					{
						// Reading stops at the first line with </head>, so the body is never
						// downloaded past that line.
						break;
					}
				}

				// close the handles
				stream.Close();
				response.Close();

				// load the Web page header string into an XML document
                pageHeader = header.ToString();
                originalPageHeader = originalHeader.ToString();
                xmlHeader = new System.Xml.XmlDocument();
                // No resolver, so a DOCTYPE or entity in the page never triggers fetching other
                // resources while loading.
                xmlHeader.XmlResolver = null;
				// Throws unless the head is well-formed XML; a void tag such as an unclosed <meta>
				// is enough to send control to the catch, leaving urlFavLocation empty so the root
				// fallback is used.
				xmlHeader.LoadXml(pageHeader);

				// Loop through all of the "link" XML elements found in the document
				// look for one with an attribute of "rel" and a value that constains "icon"
				// also take not of the "href" attribute to capture the URL for the favicon
				System.Xml.XmlNodeList links = xmlHeader.GetElementsByTagName("link");
				System.Xml.XmlAttribute hrefAttr;
				foreach (System.Xml.XmlNode linkNode in links)
				{
					foreach (System.Xml.XmlNode theNode in linkNode.Attributes)
					{
						// Ordinal comparison of the already-lowercased attribute name, so only a
						// rel attribute matches.
						if ("rel".CompareTo(theNode.Name) == 0)
						{
							// found the 'rel' node ...
							// look for values containing "icon"
							// then due what was jsut said ...
							if ((theNode.Value.Contains("icon"))
								|| (theNode.Value.Contains("shortcut icon")))
							{
								// found it ... 
								hrefAttr = linkNode.Attributes["href"];
								// Throws when the matching link has no href; the outer catch then
								// abandons the search and the root fallback takes over.
								urlFavLocation = hrefAttr.Value;
								int hrefAt = pageHeader.IndexOf(urlFavLocation, StringComparison.Ordinal);
								if (hrefAt >= 0)
									urlFavLocation = originalPageHeader.Substring(hrefAt, urlFavLocation.Length);

								// quit looking ... we found what were looking for
								break;
							}
						}
					}

					// Stops at the first link whose rel contains icon, so an earlier link wins
					// over later ones.
					if (!string.IsNullOrEmpty(urlFavLocation))
					{
						break;
					}
				}
			}
			// unable to get the favicon ... do NOT put that as in error by
			// catching getting the favicon errors here ...
			catch (Exception){}

			{
				// if we don't have a URL for the favicon ... assume the name is "favicon.ico"
				// and that it's in the root directory
				try
				{
					if (string.IsNullOrEmpty(urlFavLocation))
					{
						Uri uri = new Uri(url);
						urlFavLocation = new Uri(uri, "/favicon.ico").AbsoluteUri;
					}
					else
					{
						// the URL may be relative or absolute ...
						// if it's relative then update is to be absolute
						Uri uri = new Uri(url);
						if (Uri.IsWellFormedUriString(urlFavLocation, UriKind.Relative))
							urlFavLocation = new Uri(uri, urlFavLocation).AbsoluteUri;
					}
				}
				// unable to craft a URL or favicon ...
				// silently absorb this error and move on as this information
				// isn't critical
				catch (Exception){}

				// reset the favorites icon URL
				m_favIconLink = string.Empty;

				// try to update the faviorite icon link property
				try
				{
					// Connect to the Favorites icon
					WebRequest request = WebRequest.Create(urlFavLocation);
					// The icon link is kept only when this request returns a response; otherwise
					// it stays empty.
					WebResponse response = request.GetResponse();
					m_favIconLink = urlFavLocation;
					response.Close();
				}
				// unable to set the favorite icon link ...
				// do NOT indicate this set of properties is broken ... as this is not critical
				catch(Exception){}

				// finally try to determine the page title ...
				{

					// try to locate the page title in the Web page link
					// we'll snoop around and look for "<title>" and "</title>"
					// everything between those to elements is assum to be the page title
					int startTitle = pageHeader.IndexOf("<title>");
					// Both indexes are -1 when a tag is absent, and pageHeader is empty when the
					// fetch or read failed, which leaves the title unset.
					int endTitle = pageHeader.IndexOf("</title>");

					// if we found this data then use it ...
					if ((!string.IsNullOrEmpty(pageHeader)) &&
						(pageHeader.Length > endTitle) &&
						(pageHeader.Length > startTitle))
					{
						// capture everything between the title elements
						startTitle += 7;
						// The 7 skipped above is the length of "<title>"; a missing or misplaced
						// end tag makes this difference zero or negative, so no title is taken.
						if ((endTitle - startTitle) > 0)
						{
							m_pageTitle = originalPageHeader.Substring(startTitle, (endTitle - startTitle));
							m_pageTitle = m_pageTitle.Trim();
						}
					}

					// make sure the favorites link can be reached
					if (!Exists(m_favIconLink))
						m_favIconLink = null;
				}
			}
		}
	}

	/// <summary>
	///  Helper class used to get the favorite icon from a URL
	/// </summary>
	public static class FavIcon
	{
		/// <summary>Extracts the favorite icon (if possible) from the
		/// supplied URL</summary>
		/// <param name="url">Web page address (URL) the favorite icon is to be extracted from</param>
		public static System.Windows.Media.ImageSource FromUrl(string url)
		{
			// instantiate the url object
			Url urlObj = new Url(url);
            // Throws when no reachable icon was found, since FavIconLink is then null.
            return new System.Windows.Media.Imaging.BitmapImage(new System.Uri(urlObj.FavIconLink));
		}
	}
}
