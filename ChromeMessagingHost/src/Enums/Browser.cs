/*
 * Selects the target browser; Unknown makes both factories throw.
 */
namespace ChromeMessagingHost.Enums;

internal enum Browser
{
    Unknown,
    Chrome,
    Firefox,
    Yandex
}
