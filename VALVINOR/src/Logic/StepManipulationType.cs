namespace VALVINOR.Logic;

/// <summary>
/// Kind of change that a <see cref="Steps.StepManipulationEventArgs"/> records.
/// </summary>
public enum StepManipulationType
{
	Complex,
	Add,
	Delete,
	OptionChanged,
	PropertyValueChanged,
	SettingPropertyChanged,
	FlowchartStepPositionChanged,
	FlowchartStepSizeChanged,
	FlowchartStepsDragged
}
