namespace Zalvazo
{
    /// <summary>
    /// Fixed support and manual addresses opened through the browser helper.
    /// </summary>
    public static class Url
    {
        public static string Cyborg_Manual
        {
            get
            {
                return "www.product-manuals.example/manuals/st/";
            }
        }

        // eclipse urls
        public static string eclipse_DownloadSoftware
        {
            get
            {
                return "http://www.keyboard-support.example/support.htm";
            }
        }

        public static string eclipse_ContactUs
        {
            get
            {
                return "http://www.keyboard-support.example/contact.asp";
            }
        }

    }
}
