namespace Zalvazo.Internet
{
    /// <summary>
    /// Reports whether Windows considers the machine online.
    /// </summary>
    public static class Connection
    {
        public static bool IsInternetConnected()
        {
            int flags;
            // The connection flags are thrown away; only the returned bool is used.
            return SafeNativeMethods.InternetGetConnectedState(out flags, 0);
        }
    }
}
