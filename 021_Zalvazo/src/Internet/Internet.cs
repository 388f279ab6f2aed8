/*
 * Declares a URL-info callback and a struct pairing a URL, its callback and resulting info.
 */
using System.Windows.Forms;
using Zalvazo.Common;
using Zalvazo.Singletons;

namespace Zalvazo.Internet
{
    public delegate void UrlInfoRequestDelegate(Url info);
    struct UrlInfoRequest
    {
        public string url;
        public UrlInfoRequestDelegate reportInfoTo;
        public Url info;
    }

}
