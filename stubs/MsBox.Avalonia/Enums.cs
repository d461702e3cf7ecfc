// Stand-in for MsBox.Avalonia (not served here): the enums that Studio's message boxes use.
namespace MsBox.Avalonia.Enums;

public enum ButtonEnum
{
    Ok,
    YesNo
}

public enum ButtonResult
{
    Ok,
    Yes,
    No,
    None
}

public enum Icon
{
    None,
    Success,
    Error,
    Question
}
