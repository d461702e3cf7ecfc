// Stand-in for the global keyboard hook, which can't run here: it passes on the key presses that
// the recorder's own windows get (Esc, Left Ctrl and K, for Esc and Ctrl+K).
using System.Reactive.Subjects;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Desktop.Core.Keyboard;

namespace Desktop.Core.Input.StandIn;

public sealed class WindowKeyboardHook : IHookEventListener, IDisposable
{
    private readonly Subject<IKeyboardEvent> _keyDown = new();
    private readonly Subject<IKeyboardEvent> _keyUp = new();
    private readonly IDisposable _keyDownHandler;
    private readonly IDisposable _keyUpHandler;

    public WindowKeyboardHook()
    {
        _keyDownHandler = InputElement.KeyDownEvent.AddClassHandler<TopLevel>((_, e) => Pass(_keyDown, e), RoutingStrategies.Tunnel, true);
        _keyUpHandler = InputElement.KeyUpEvent.AddClassHandler<TopLevel>((_, e) => Pass(_keyUp, e), RoutingStrategies.Tunnel, true);
    }

    public IObservable<IKeyboardEvent> KeyboardKeyDown => _keyDown;

    public IObservable<IKeyboardEvent> KeyboardKeyUp => _keyUp;

    public void Dispose()
    {
        _keyDownHandler.Dispose();
        _keyUpHandler.Dispose();
    }

    private static void Pass(Subject<IKeyboardEvent> subject, KeyEventArgs e)
    {
        EmulatedKeyCode? code = e.Key switch
        {
            Key.Escape => EmulatedKeyCode.VK_ESCAPE,
            Key.K => EmulatedKeyCode.VK_K,
            Key.LeftCtrl => EmulatedKeyCode.VK_LCONTROL,
            _ => null
        };

        if (code is { } keyCode)
            subject.OnNext(new KeyboardEvent(keyCode));
    }

    private sealed record KeyboardEvent(EmulatedKeyCode KeyCode) : IKeyboardEvent;
}
