/*
 * Defines the change records that step edits raise. Each record reports a fixed ManipulationType
 * and the Steps it touches. Single-step records wrap their step in a new one-element array on
 * every read. Add and delete records project their lists on every read. Complex and drag records
 * flatten their input once, in the constructor. SettingPropertyChangeEventArgs is filled by the
 * SetSettingValue methods of CommentStep and ExecutableStep and passed to
 * RaiseRootStepManipulationEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using VALVINOR.Core;
using VALVINOR.Logic.Steps.Events;
using BR.XPath;

namespace VALVINOR.Logic.Steps;

/// <summary>
/// Base for editor change records. Steps lists every step the change touches, and IsGlobalEvent
/// carries the caller's event flag.
/// </summary>
public abstract class StepManipulationEventArgs : EventArgs
{
	/// <summary>
	/// Each subclass returns one constant here, so a consumer can tell the kind of record before
	/// casting to the concrete type.
	/// </summary>
	public abstract StepManipulationType ManipulationType { get; }

	/// <summary>
	/// Defaults to false unless the creator sets it. SetSettingValue copies its withEvent or
	/// globalEvent argument into this flag.
	/// </summary>
	public bool IsGlobalEvent { get; set; }

	/// <summary>
	/// Depending on the subclass, this is either rebuilt on each read or fixed when the record is
	/// constructed.
	/// </summary>
	public abstract AbstractStep[] Steps { get; }

	protected StepManipulationEventArgs()
	{
	}
}
public class ComplexStepManipulationEventArgs : StepManipulationEventArgs
{
	private readonly AbstractStep[] _steps;

	public override StepManipulationType ManipulationType => StepManipulationType.Complex;

	public override AbstractStep[] Steps => _steps;

	/// <summary>
	/// This is the caller's sequence, not a copy. A lazy sequence is enumerated once by the
	/// constructor and again by each consumer that reads it.
	/// </summary>
	public IEnumerable<StepManipulationEventArgs> SimpleStepManipulationEventArgs { get; }

	public ComplexStepManipulationEventArgs(IEnumerable<StepManipulationEventArgs> simpleStepManipulationEventArgs)
	{
		// Flattens the parts' steps in order, keeping duplicates, once at construction. The source
		// sequence itself is stored as given.
		_steps = simpleStepManipulationEventArgs.SelectMany((StepManipulationEventArgs x) => x.Steps).ToArray();
		SimpleStepManipulationEventArgs = simpleStepManipulationEventArgs;
	}
}
public class AddStepsEventArgs : StepManipulationEventArgs
{
	public override StepManipulationType ManipulationType => StepManipulationType.Add;

	/// <summary>
	/// Builds a new array on each read and throws if ManipulatedSteps is null.
	/// </summary>
	public override AbstractStep[] Steps => ManipulatedSteps.Select((ManipulatedStep item) => item.Step).ToArray();

	public List<ManipulatedStep> ManipulatedSteps { get; set; }
}
public class DeleteStepsEventArgs : StepManipulationEventArgs
{
	public override StepManipulationType ManipulationType => StepManipulationType.Delete;

	/// <summary>
	/// Projects DeletedSteps in list order into a new array on each read, the same way as for added
	/// steps.
	/// </summary>
	public override AbstractStep[] Steps => DeletedSteps.Select((ManipulatedStep item) => item.Step).ToArray();

	public List<ManipulatedStep> DeletedSteps { get; set; }
}
public class OptionChangeEventArgs : StepManipulationEventArgs
{
	public override StepManipulationType ManipulationType => StepManipulationType.OptionChanged;

	/// <summary>
	/// Always a one-element array, even when Step is null.
	/// </summary>
	public override AbstractStep[] Steps => new AbstractStep[1] { Step };

	public AbstractStep Step { get; internal set; }

	/// <summary>
	/// OldOptionValue and NewOptionValue are ints that are only set inside the assembly.
	/// </summary>
	public int OldOptionValue { get; internal set; }

	public int NewOptionValue { get; internal set; }
}
public class PropertyValueChangeEventArgs : StepManipulationEventArgs
{
	public override StepManipulationType ManipulationType => StepManipulationType.PropertyValueChanged;

	public override AbstractStep[] Steps => new AbstractStep[1] { Step };

	public StepPropertyValue StepPropertyValue { get; set; }

	public AbstractStep Step { get; set; }

	/// <summary>
	/// Old and new value, expression and XPath settings are all kept so the change can be reversed.
	/// </summary>
	public object? OldValue { get; set; }

	public string? OldExpression { get; set; }

	public XPathSettings? OldXPathSettings { get; set; }

	public object? NewValue { get; set; }

	public string? NewExpression { get; set; }

	public XPathSettings? NewXPathSettings { get; set; }
}
public class SettingPropertyChangeEventArgs : StepManipulationEventArgs
{
	public override StepManipulationType ManipulationType => StepManipulationType.SettingPropertyChanged;

	public override AbstractStep[] Steps => new AbstractStep[1] { Step };

	/// <summary>
	/// SetSettingValue sets this to the step whose setting changed.
	/// </summary>
	public AbstractStep Step { get; internal set; }

	/// <summary>
	/// From ExecutableStep this is one of EnableStatus, Text, ExceptionHandlingMode, RetryCount or
	/// AutoCloseMode. From CommentStep it is only Text.
	/// </summary>
	public string SettingName { get; internal set; }

	/// <summary>
	/// Both values are boxed. The RetryCount setter clamps before recording, so setting 0 on a step
	/// holding 1 records old 1 and new 1.
	/// </summary>
	public object? OldSettingValue { get; internal set; }

	public object? NewSettingValue { get; internal set; }
}
public class FlowchartStepPositionChangedEventArgs : StepManipulationEventArgs
{
	/// <summary>
	/// Both Steps and InvolvedStep read this field, so they always refer to the same step.
	/// </summary>
	private readonly AbstractStep _involvedStep;

	public override StepManipulationType ManipulationType => StepManipulationType.FlowchartStepPositionChanged;

	public override AbstractStep[] Steps => new AbstractStep[1] { _involvedStep };

	public AbstractStep InvolvedStep => _involvedStep;

	/// <summary>
	/// Either position may be null. The constructor stores both as given, without comparing them.
	/// </summary>
	public Vector2? OldPosition { get; private set; }

	public Vector2? NewPosition { get; private set; }

	/// <summary>
	/// A null involvedStep is stored as is. Steps then holds one null element.
	/// </summary>
	public FlowchartStepPositionChangedEventArgs(AbstractStep involvedStep, Vector2? oldPosition, Vector2? newPosition)
	{
		_involvedStep = involvedStep;
		OldPosition = oldPosition;
		NewPosition = newPosition;
	}
}
public class FlowchartStepSizeChangedEventArgs : StepManipulationEventArgs
{
	private readonly AbstractStep _involvedStep;

	public override StepManipulationType ManipulationType => StepManipulationType.FlowchartStepSizeChanged;

	public override AbstractStep[] Steps => new AbstractStep[1] { _involvedStep };

	public AbstractStep InvolvedStep => _involvedStep;

	/// <summary>
	/// Width and height are tracked separately, so a change may carry only one dimension.
	/// </summary>
	public float? OldWidth { get; private set; }

	public float? OldHeight { get; private set; }

	public float? NewWidth { get; private set; }

	public float? NewHeight { get; private set; }

	public FlowchartStepSizeChangedEventArgs(AbstractStep involvedStep, float? oldWidth, float? oldHeight, float? newWidth, float? newHeight)
	{
		_involvedStep = involvedStep;
		OldWidth = oldWidth;
		OldHeight = oldHeight;
		NewWidth = newWidth;
		NewHeight = newHeight;
	}
}
public class FlowchartStepsDragEventArgs : StepManipulationEventArgs
{
	private readonly AbstractStep[] _steps;

	public override StepManipulationType ManipulationType => StepManipulationType.FlowchartStepsDragged;

	public override AbstractStep[] Steps => _steps;

	/// <summary>
	/// This is the caller's sequence as given. Steps is an array copied from it during
	/// construction.
	/// </summary>
	public IEnumerable<FlowchartStepDragData> StepsDragData { get; }

	public FlowchartStepsDragEventArgs(IEnumerable<FlowchartStepDragData> stepsDragData)
	{
		// Steps are copied once here, while StepsDragData keeps the caller's sequence.
		_steps = stepsDragData.Select((FlowchartStepDragData x) => x.Step).ToArray();
		StepsDragData = stepsDragData;
	}
}
