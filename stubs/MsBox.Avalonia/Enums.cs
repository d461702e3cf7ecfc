// Stand-in for MsBox.Avalonia (not served here): the enums that Studio's message boxes use.
namespace MsBox.Avalonia.Enums;

public enum ButtonEnum
{
    Ok,
    YesNo,
    OkCancel,
    YesNoCancel
}

public enum ButtonResult
{
    Ok,
    Yes,
    No,
    Cancel,
    None
}

public enum Icon
{
    None,
    Info,
    Success,
    Warning,
    Error,
    Question
}
