/*
 * Checks what activities expose: metadata read from attributes or filled in with defaults, and
 * property lists built from public settable properties and shared across instances of a type. It
 * also checks the order of calls during loop execution and the control actions. SampleActivity
 * carries every attribute and PlainActivity none, so the first two tests read as a pair. Control
 * actions are checked to be new on each access and to carry their branch types and data.
 */
using DefaultImages = Evvivio.Activities.Resources.Images;
using VALVINOR.Core;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Engine.Enums;
using Xunit;

namespace Program.Tests.Engine;

public class ActivityTests
{
    [Fact]
    public void Attributes_give_the_activity_metadata()
    {
        // SampleActivity's attributes supply every value below, including the image bytes and the
        // deprecated and exception-handling flags.
        var activity = new SampleActivity();

        Assert.Equal("SampleActivity", activity.Name);
        Assert.Equal(typeof(SampleActivity).FullName, activity.FullName);
        Assert.Equal("Sample", activity.ScreenName);
        Assert.Equal("Does a sample", activity.Description);
        Assert.Equal("Tests/Samples", activity.Path);
        Assert.Equal(new[] { 1, 2 }, activity.PathIndex);
        Assert.Equal(new[] { "a", "b" }, activity.Tags);
        Assert.Equal(new[] { "First", "Second" }, activity.OptionList);
        Assert.Equal(new[] { "first one", "second one" }, activity.OptionsDescriptions);
        Assert.Equal(1, activity.DefaultOptionIndex);
        Assert.Equal("help-sample", activity.PageAdress);
        // GetRepresentation takes an option index; index 0 gives "Sample!".
        Assert.Equal("Sample!", activity.GetRepresentation(0));
        Assert.True(activity.Deprecated);
        Assert.True(activity.AllowsExceptionHandling);
        Assert.Equal(new byte[] { 1, 2, 3 }, activity.ImageData);
        Assert.Equal(ImageKind.SingleImage, activity.ImageKind);
    }

    [Fact]
    public void Without_attributes_the_defaults_apply()
    {
        var activity = new PlainActivity();

        // Without attributes, the screen name falls back to the class name.
        Assert.Equal("PlainActivity", activity.ScreenName);
        Assert.Equal("actions-Engine-PlainActivity", activity.PageAdress);
        Assert.Empty(activity.OptionList);
        Assert.Empty(activity.Childs);
        // PathIndex stays null without an attribute, while OptionList and Childs are empty.
        Assert.Null(activity.PathIndex);
        // The default image is a real (blank) PNG from Images.resx.
        Assert.Equal(DefaultImages._default, activity.ImageData);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, activity.ImageData.Take(4));
    }

    [Fact]
    public void A_container_never_allows_exception_handling_and_an_out_of_range_default_option_is_ignored()
    {
        // The container's Childs hold the same types as AllowedChildren.
        var container = new ContainerActivity();

        Assert.True(container.CanHasChilds);
        Assert.Equal(new[] { typeof(SampleActivity) }, container.AllowedChildren);
        Assert.Equal(new[] { typeof(SampleActivity) }, container.Childs);
        Assert.False(container.AllowsExceptionHandling);
        // DefaultOptionIndex is 0 for the container, the value kept when the declared default is
        // out of range.
        Assert.Equal(0, container.DefaultOptionIndex);
    }

    [Fact]
    public void Public_settable_properties_become_Properties_with_defaults_cached_per_type()
    {
        // Only first changes Text, to show that the described defaults do not come from an
        // instance's current values.
        var first = new SampleActivity { Text = "changed" };
        var second = new SampleActivity();

        // Properties come in declaration order: Text, Count, Result, FilePath.
        Assert.Equal(new[] { "Text", "Count", "Result", "FilePath" }, first.Properties.Select(p => p.Name));
        var text = first.Properties[0];
        Assert.Equal(typeof(string), text.Type);
        // DefaultValue is still "hello" although first.Text was changed, because the list is built
        // once per type and shared, as Assert.Same below checks.
        Assert.Equal("hello", text.DefaultValue);
        Assert.True(first.Properties[2].IsOut);
        Assert.Equal(new[] { "*.txt", "*.csv" }, first.Properties[3].FilePathChooserFileExtensions);
        Assert.Empty(text.FilePathChooserFileExtensions);
        Assert.Same(first.Properties, second.Properties);
        // JumpActivity has one property, and it is marked as a go-to target selector.
        Assert.True(new JumpActivity().Properties.Single().IsGoToTargetSelector);
    }

    [Fact]
    public void A_loop_initializes_first_then_increments_and_resets_when_it_cannot_iterate()
    {
        // Trace: the first Execute initializes and reads item 0, and Next gives Default. The
        // second increments and reads item 1, and Next gives Next. The third cannot iterate, so it
        // resets and starts again with init and item 0.
        var loop = new CountingLoop();

        loop.Execute(null);
        Assert.Equal(ControlActionType.Default, loop.Next().ControlActionType);
        loop.Execute(null);
        Assert.Equal(ControlActionType.Next, loop.Next().ControlActionType);
        loop.Execute(null);

        Assert.Equal(new[] { "init", "data0", "inc", "data1", "reset", "init", "data0" }, loop.Calls);
    }

    [Fact]
    public void Each_control_action_is_a_fresh_instance_of_its_kind()
    {
        // Maps each action type to the static property that gives it, so every kind is checked in
        // one loop.
        var actions = new Dictionary<ControlActionType, Func<ControlAction>>
        {
            [ControlActionType.Default] = () => ControlAction.Default,
            [ControlActionType.Parent] = () => ControlAction.Parent,
            [ControlActionType.ReturnFromContainer] = () => ControlAction.ReturnFromContainer,
            [ControlActionType.Next] = () => ControlAction.Next,
            [ControlActionType.BreakOtherBranch] = () => ControlAction.BreakOtherBranch,
            [ControlActionType.SmoothStop] = () => ControlAction.SmoothStop,
            [ControlActionType.ContinueLoop] = () => ControlAction.ContinueLoop,
            [ControlActionType.BreakLoop] = () => ControlAction.BreakLoop,
            [ControlActionType.Return] = () => ControlAction.Return,
            [ControlActionType.Exception] = () => ControlAction.Exception,
        };
        foreach (var (type, get) in actions)
        {
            var action = get();
            Assert.Equal(type, action.ControlActionType);
            // Changing StepID on one instance must not show on the next access, which only holds
            // if each access builds a new action.
            action.StepID = "changed";
            Assert.Null(get().StepID);
        }
    }

    [Fact]
    public void Branch_carries_its_types_and_data()
    {
        var data = new object();

        var branch = ControlAction.Branch<SampleActivity, PlainActivity>(data);
        // The one-type overload leaves BranchData null.
        var single = ControlAction.Branch<SampleActivity>();
        // NextBranch keeps the type arguments in the order given.
        var next = ControlAction.NextBranch<PlainActivity, SampleActivity>();

        Assert.Equal(ControlActionType.Branch, branch.ControlActionType);
        Assert.Equal(new[] { typeof(SampleActivity), typeof(PlainActivity) }, branch.BranchTypes);
        Assert.Same(data, branch.BranchData);
        Assert.Equal(new[] { typeof(SampleActivity) }, single.BranchTypes);
        Assert.Null(single.BranchData);
        Assert.Equal(ControlActionType.NextBranch, next.ControlActionType);
        Assert.Equal(new[] { typeof(PlainActivity), typeof(SampleActivity) }, next.BranchTypes);
    }
}
