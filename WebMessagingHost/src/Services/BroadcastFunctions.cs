/*
 * Names the broadcast commands; None (zero) marks a payload that is not one.
 */
namespace WebMessagingHost.Services;

enum BroadcastFunctions
{
    None = 0,
    Highlight = 1,
    AttachUrl = 2,
    AttachTitle = 3,
    FindElement = 4,
    FindElements = 5,
    GetActiveInfo = 6,
    ElementFunction = 7
}
