namespace VALVINOR.Logic;

public partial class ExecutableStep
{
	/// <summary>
	/// Follows the parent's IsEffectivelyEnabled, so disabling a step also announces its children's
	/// change.
	/// </summary>
	protected override void OnParentChanged(AbstractStep oldParent, AbstractStep newParent)
	{
		if (oldParent is ExecutableStep oldStep)
		{
			SubscribeToParentEvents(oldStep, subscribe: false);
		}
		if (newParent is ExecutableStep newStep)
		{
			SubscribeToParentEvents(newStep, subscribe: true);
		}
		RaisePropertyChanged("IsEffectivelyEnabled");
	}
}
