/*
 * Names the click-watch commands; None (zero) marks a payload carrying none.
 */
namespace WebMessagingHost.Services;

enum EventCatchFunction
{
    None = 0,
    Start = 1,
    Check = 2,
    Stop = 3
}
