namespace Desktop.Core.Input;

/// <summary>
/// The global input hook.
/// </summary>
public interface IHookEventListener
{
    IObservable<IKeyboardEvent> KeyboardKeyDown { get; }

    IObservable<IKeyboardEvent> KeyboardKeyUp { get; }
}
