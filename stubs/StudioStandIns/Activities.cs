// Stand-in activities for the editor kinds whose value types are the studio's own (form fields, a
// hotkey, a screen region): the activity package builds against the engine alone, so they live in
// this launcher, whose assembly the engine's ActivityManager looks through like a package's.
using BR.Master.FormModels;
using Images.Core;
using Studio.Models;
using System.Linq;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;

namespace StudioStandIns;

[ScreenName("Fill form")]
[Description("Asks for the form's fields in their order (the form fields editor).")]
public class FillForm : Activity
{
    public FormFieldModel Form { get; set; } = new();

    [IsOut]
    public string Fields { get; set; } = string.Empty;

    public override void Execute(int? optionID) => Fields = string.Join(", ", Form.Fields.Select(f => f.Name));
}

[ScreenName("Press hotkey")]
[Description("Names a key combination (the hotkey reader).")]
public class PressHotkey : Activity
{
    public HotkeyArguments Hotkey { get; set; }

    [IsOut]
    public string Keys { get; set; } = string.Empty;

    public override void Execute(int? optionID) => Keys = Hotkey?.ToString() ?? string.Empty;
}

[ScreenName("Find image")]
[Description("Takes a picture of a screen region (the region picker).")]
public class FindImage : Activity
{
    public Picture Image { get; set; }

    [IsOut]
    public string Size { get; set; } = string.Empty;

    public override void Execute(int? optionID) => Size = Image?.ToString() ?? string.Empty;
}
