/*
 * Enumerates four panel kinds; NOT_SET, listed first, is the enum's zero default.
 */
namespace Eclipse_Litetouch_Keyboard
{
    public enum EclipsePanelType
    {
        NOT_SET,
        ECLIPSE,
        NUMPAD,
        MEDIA
    }
}
