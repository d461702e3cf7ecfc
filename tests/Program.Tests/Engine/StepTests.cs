/*
 * Unit tests for the step model. They cover a factory that builds comment or executable steps from
 * an instance, a type, a full type name or a name string, and the defaults those steps start with.
 * They also check the setting setters through the root's manipulation event, retry-count rules,
 * enabled status inherited from a parent, unresolved steps and go-to targets read from an
 * expression.
 */
using BR.Enums;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using VALVINOR.Logic.Steps;
using Xunit;

namespace Program.Tests.Engine;

public class StepTests
{
    /// <summary>
    /// Builds a fresh script root and records its manipulation events in the order raised. The
    /// handler is attached before the caller adds any steps, so the add itself is the first entry
    /// in the settings test below.
    /// </summary>
    private static (AbstractStep root, List<StepManipulationEventArgs> events) NewRoot()
    {
        var root = new Script().Logic;
        var events = new List<StepManipulationEventArgs>();
        root.RootStepManipulationEvent += (_, e) => events.Add(e);
        return (root, events);
    }

    [Fact]
    public void The_factory_gives_comment_steps_for_comments()
    {
        Assert.IsType<CommentStep>(StepFactory.Create(new Comment()));
        Assert.IsType<CommentStep>(StepFactory.Create(typeof(Comment)));
        Assert.IsType<CommentStep>(StepFactory.Create("Comment"));
        Assert.IsType<ExecutableStep>(StepFactory.Create(typeof(PlainActivity)));
    }

    [Fact]
    public void An_executable_step_gets_default_property_values_option_and_child_steps()
    {
        var step = (ExecutableStep)StepFactory.Create(typeof(SampleActivity).FullName);
        var container = (ExecutableStep)StepFactory.Create(typeof(ContainerActivity));

        Assert.Equal(new object[] { "hello", 3, null, null }, step.PropertyValues.Select(v => v.Value));
        // A null default still gets an empty-string Expression rather than a null one.
        Assert.Equal("", step.PropertyValues[2].Expression);
        Assert.Same(step.Properties[0], step.PropertyValues[0].Property);
        Assert.Equal(1, step.SelectedOptionId);
        // With Text empty, the title uses a default name. The settings test below shows a set Text
        // replacing that part, giving "Do it (deprecated)".
        Assert.Equal("Sample (deprecated)", step.Title);
        Assert.Equal(new[] { "First", "Second" }, step.StepOptions.Select(o => o.OptionName));
        Assert.Equal(ExceptionHandlingMode.Propagate, step.ExceptionHandlingMode);
        var child = Assert.IsType<ExecutableStep>(Assert.Single(container.Childs));
        Assert.Same(container, child.Parent);
        Assert.Equal(typeof(SampleActivity), child.ActivityType);
        Assert.Equal(0, container.SelectedOptionId);
    }

    [Fact]
    public void Settings_raise_a_root_manipulation_event_with_old_and_new_values()
    {
        var (root, events) = NewRoot();
        var step = (ExecutableStep)StepFactory.Create(typeof(SampleActivity));
        var comment = (CommentStep)StepFactory.Create("Comment");
        // Adding two steps in one call raises a single add event whose manipulated steps carry
        // local indices 0 and 1.
        root.Add(step, comment);

        step.Text = "Do it";
        step.EnableStatus = false;
        step.ExceptionHandlingMode = ExceptionHandlingMode.RetryNumberOfTimes;
        step.RetryCount = 3;
        step.AutoCloseMode = AutoCloseMode.Always;
        comment.Text = "Note";

        var added = Assert.IsType<AddStepsEventArgs>(events[0]);
        Assert.Equal(new[] { 0, 1 }, added.ManipulatedSteps.Select(x => x.LocalIndex));
        // Skip(1) drops the add event. Cast throws if any other event kind turns up, so this also
        // proves every later event is a setting change.
        var settings = events.Skip(1).Cast<SettingPropertyChangeEventArgs>()
            .Select(e => (e.Step, e.SettingName, e.OldSettingValue, e.NewSettingValue));
        // The old RetryCount is 1, not -1, because the mode was switched to retry just before. The
        // comment's old Text is its default "Comment".
        Assert.Equal(new (AbstractStep, string, object, object)[]
        {
            (step, "Text", "", "Do it"),
            (step, "EnableStatus", true, false),
            (step, "ExceptionHandlingMode", ExceptionHandlingMode.Propagate, ExceptionHandlingMode.RetryNumberOfTimes),
            (step, "RetryCount", 1, 3),
            (step, "AutoCloseMode", AutoCloseMode.None, AutoCloseMode.Always),
            (comment, "Text", "Comment", "Note"),
        }, settings);
        Assert.Equal("Do it (deprecated)", step.Title);
    }

    [Fact]
    public void Retry_count_shows_only_in_retry_mode_and_is_at_least_one()
    {
        var step = (ExecutableStep)StepFactory.Create(typeof(SampleActivity));

        // Outside retry mode the getter reports -1 while the stored 5 is kept, and 5 reappears
        // once the mode is RetryNumberOfTimes. A value below one, here -2, is stored as 1.
        step.RetryCount = 5;
        Assert.Equal(-1, step.RetryCount);
        step.ExceptionHandlingMode = ExceptionHandlingMode.RetryNumberOfTimes;
        Assert.Equal(5, step.RetryCount);
        step.RetryCount = -2;
        Assert.Equal(1, step.RetryCount);
        Assert.Throws<ArgumentOutOfRangeException>(() => step.SetSettingValue("Unknown", 1));
    }

    [Fact]
    public void Disabling_a_step_disables_its_children()
    {
        var container = (ExecutableStep)StepFactory.Create(typeof(ContainerActivity));
        var child = (ExecutableStep)container.Childs[0];
        var changed = new List<string>();
        child.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        // Disabling the parent leaves the child's own EnableStatus true, but turns its derived
        // IsEffectivelyEnabled false and raises PropertyChanged for that property.
        container.EnableStatus = false;

        Assert.True(child.EnableStatus);
        Assert.False(child.IsEffectivelyEnabled);
        Assert.Contains("IsEffectivelyEnabled", changed);
        container.EnableStatus = true;
        Assert.True(child.IsEffectivelyEnabled);
    }

    [Fact]
    public void An_unresolved_step_refuses_settings()
    {
        var step = new UnresolvedStep();

        Assert.Throws<NotSupportedException>(() => step.SetSettingValue("Text", "x"));
        Assert.True(step.HaveErrors);
        Assert.True(step.IsSelfOrAnyNestedChildUnresolved);
        Assert.Empty(step.Properties);
        Assert.Equal("Unresolved activity ", step.Title);
    }

    [Fact]
    public void A_go_to_step_takes_its_target_from_the_first_guid_of_its_expression()
    {
        var step = StepFactory.Create(typeof(JumpActivity));
        var target = Guid.NewGuid().ToString();
        var value = step.PropertyValues.Single();
        // With the Values data type, setting Expression pulls out the braced GUID. The triple
        // braces in the interpolated string produce "step {guid} here", so GoToTargetId becomes
        // "{" + guid + "}". Expression then reads null.
        value.DataType = StepPropertyValueDataType.Values;
        value.Expression = $"step {{{target}}} here";

        Assert.Equal("{" + target + "}", step.GoToTargetId);
        Assert.Null(value.Expression);
        Assert.Null(StepFactory.Create(typeof(PlainActivity)).GoToTargetId);
    }
}
