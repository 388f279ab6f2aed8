/*
 * Declares event handler delegates, each pairing the sender with a dedicated argument class for
 * contact, device change, download and manual-viewing events.
 */
namespace Zalvazo.CustomArgs
{
    public delegate void ContactUsEventHandler(object sender, ContactUsArgs e);

    public delegate void DeviceChangedEventHandler(object sender, DeviceChangedArgs e);

    public delegate void DownloadProfilesEventHandler(object sender, DownloadProfilesArgs e);

    public delegate void DownloadSoftwareEventHandler(object sender, DownloadSoftwareArgs e);

    public delegate void ViewManualEventHandler(object sender, ViewManualArgs e);
}
