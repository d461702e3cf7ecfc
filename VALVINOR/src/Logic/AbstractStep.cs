using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using VALVINOR.Core;
using VALVINOR.Logic.Steps;
using VALVINOR.Logic.Steps.Events;
using Evvivio.Activities.Resources;

namespace VALVINOR.Logic;

/// <summary>
/// A step of a script: a node of the tree whose root is the script's Logic. Serialized by
/// reference, so each step's Parent is written as a reference to the step that holds it.
/// </summary>
[DataContract(IsReference = true)]
[KnownType(typeof(RootStep))]
[KnownType(typeof(CommentStep))]
[KnownType(typeof(ExecutableStep))]
[KnownType(typeof(UnresolvedStep))]
public abstract class AbstractStep : PropertyChangedCatcher, IDisposable
{
	private string _id = Guid.NewGuid().ToString();

	private AbstractStep _parent;

	private ObservableCollection<AbstractStep> _childs = new ObservableCollection<AbstractStep>();

	private ObservableCollection<StepPropertyValue> _propertyValues = new ObservableCollection<StepPropertyValue>();

	private int? _selectedOptionId;

	/// <summary>
	/// Raised on the root step for every change made anywhere in its tree (the sender is the step
	/// that changed).
	/// </summary>
	public event EventHandler<StepManipulationEventArgs> RootStepManipulationEvent;

	/// <summary>
	/// A new GUID for each new step; kept through save and load.
	/// </summary>
	[DataMember]
	public string Id
	{
		get
		{
			return _id;
		}
		private set
		{
			_id = value;
		}
	}

	/// <summary>
	/// Null for the root step.
	/// </summary>
	[DataMember]
	public virtual AbstractStep Parent
	{
		get
		{
			return _parent;
		}
		protected set
		{
			if (!object.Equals(_parent, value))
			{
				AbstractStep oldParent = _parent;
				_parent = value;
				OnParentChanged(oldParent, value);
				RaisePropertyChanged("Parent");
				RaisePropertyChanged("IsRoot");
			}
		}
	}

	[DataMember]
	public ObservableCollection<AbstractStep> Childs
	{
		get
		{
			return _childs;
		}
		private set
		{
			_childs = value;
		}
	}

	/// <summary>
	/// One value per entry of Properties, in the same order.
	/// </summary>
	[DataMember]
	public ObservableCollection<StepPropertyValue> PropertyValues
	{
		get
		{
			return _propertyValues;
		}
		private set
		{
			_propertyValues = value;
		}
	}

	/// <summary>
	/// Index of the chosen entry of ParametersOptions; null when the activity offers none. A change
	/// raises an <see cref="OptionChangeEventArgs"/> on the root.
	/// </summary>
	[DataMember(IsRequired = false)]
	public int? SelectedOptionId
	{
		get
		{
			return _selectedOptionId;
		}
		set
		{
			if (_selectedOptionId != value)
			{
				int? oldValue = _selectedOptionId;
				_selectedOptionId = value;
				RaiseRootStepManipulationEvent(this, new OptionChangeEventArgs
				{
					Step = this,
					OldOptionValue = oldValue ?? -1,
					NewOptionValue = value ?? -1,
					IsGlobalEvent = true
				});
				RaisePropertyChanged("SelectedOptionId");
				RaisePropertyChanged("Representation");
			}
		}
	}

	public bool IsRoot => Parent == null;

	public AbstractStep Root
	{
		get
		{
			AbstractStep step = this;
			while (step.Parent != null)
			{
				step = step.Parent;
			}
			return step;
		}
	}

	/// <summary>
	/// Position among the parent's children; -1 for the root.
	/// </summary>
	public int Index => Parent?.Childs.IndexOf(this) ?? -1;

	/// <summary>
	/// Position in the whole tree read top to bottom (each step before its children), counting
	/// from the root's first child; -1 for the root.
	/// </summary>
	public int GlobalIndex
	{
		get
		{
			int index = 0;
			foreach (AbstractStep step in Root.AllChilds)
			{
				if (step == this)
				{
					return index;
				}
				index++;
			}
			return -1;
		}
	}

	/// <summary>
	/// Every step below this one, each before its own children.
	/// </summary>
	public IEnumerable<AbstractStep> AllChilds
	{
		get
		{
			foreach (AbstractStep child in Childs)
			{
				yield return child;
				foreach (AbstractStep nested in child.AllChilds)
				{
					yield return nested;
				}
			}
		}
	}

	/// <summary>
	/// Values of the input properties (all but the IsOut ones).
	/// </summary>
	public IEnumerable<StepPropertyValue> InPropertyValues => PropertyValues.Where((StepPropertyValue x) => x.Property == null || !x.Property.IsOut);

	/// <summary>
	/// Values of the output properties.
	/// </summary>
	public IEnumerable<StepPropertyValue> OutPropertyValues => PropertyValues.Where((StepPropertyValue x) => x.Property != null && x.Property.IsOut);

	public abstract IReadOnlyList<Property> Properties { get; }

	public virtual string Title => string.Empty;

	public virtual string Representation => string.Empty;

	public virtual List<string> ParametersOptions => new List<string>();

	public virtual List<StepOption> StepOptions => new List<StepOption>();

	public virtual bool CanHaveBreakPoint => false;

	public virtual bool IsExecutable => true;

	public virtual bool IsLoop => false;

	public virtual bool IsManager => false;

	public virtual bool IsTryCatch => false;

	public virtual bool IsDisplayedAsTree => false;

	public virtual Uri Icon => null;

	public virtual byte[] ImageData => Images._default;

	public virtual bool CanHasChilds => false;

	public virtual bool IsGptAssisted => false;

	public virtual bool HaveObjectsToClose => false;

	public virtual ReadOnlyCollection<Type> AllowedChildren => null;

	public virtual ReadOnlyCollection<Type> AllowedParents => null;

	public virtual ReadOnlyCollection<Type> AllowedPrecedingSiblings => null;

	public virtual ReadOnlyCollection<Type> AllowedSubsequentSiblings => null;

	public virtual bool CanBeDeleted => true;

	public virtual bool IsDragable => true;

	public virtual string GoToTargetId => null;

	public virtual bool HaveErrors => false;

	public virtual bool IsSelfOrAnyNestedChildUnresolved => Childs.Any((AbstractStep x) => x.IsSelfOrAnyNestedChildUnresolved);

	/// <summary>
	/// Changes a setting of the step (its text, enable status, exception handling...) and raises a
	/// <see cref="SettingPropertyChangeEventArgs"/> on the root.
	/// </summary>
	public abstract void SetSettingValue(string settingName, object value, bool globalEvent = true);

	/// <summary>
	/// Appends steps as children and raises an <see cref="AddStepsEventArgs"/> on the root.
	/// </summary>
	public void Add(params AbstractStep[] steps)
	{
		Insert(Childs.Count, steps);
	}

	/// <summary>
	/// Inserts steps as children from the given index and raises an <see cref="AddStepsEventArgs"/>
	/// on the root.
	/// </summary>
	public void Insert(int index, params AbstractStep[] steps)
	{
		UnSafeInsert(index, steps);
		RaiseRootStepManipulationEvent(this, new AddStepsEventArgs
		{
			ManipulatedSteps = steps.Select((AbstractStep x) => new ManipulatedStep(x)).ToList(),
			IsGlobalEvent = true
		});
	}

	/// <summary>
	/// Removes children and raises a <see cref="DeleteStepsEventArgs"/> (with their old places) on
	/// the root. Steps that are not children of this step are ignored.
	/// </summary>
	public void Remove(params AbstractStep[] steps)
	{
		List<ManipulatedStep> deleted = steps.Where((AbstractStep x) => x.Parent == this).Select((AbstractStep x) => new ManipulatedStep(x)).ToList();
		foreach (ManipulatedStep item in deleted)
		{
			Childs.Remove(item.Step);
			item.Step.Parent = null;
		}
		RaiseRootStepManipulationEvent(this, new DeleteStepsEventArgs
		{
			DeletedSteps = deleted,
			IsGlobalEvent = true
		});
	}

	/// <summary>
	/// Appends steps as children without raising any event.
	/// </summary>
	protected void UnSafeAdd(AbstractStep[] steps)
	{
		UnSafeInsert(Childs.Count, steps);
	}

	private void UnSafeInsert(int index, AbstractStep[] steps)
	{
		foreach (AbstractStep step in steps)
		{
			step.Parent?.Childs.Remove(step);
			Childs.Insert(index++, step);
			step.Parent = this;
		}
	}

	/// <summary>
	/// Passes the change to the root's <see cref="RootStepManipulationEvent"/>.
	/// </summary>
	protected void RaiseRootStepManipulationEvent(AbstractStep sender, StepManipulationEventArgs e)
	{
		Root.RootStepManipulationEvent?.Invoke(sender, e);
	}

	/// <summary>
	/// Called when the step moves under another parent.
	/// </summary>
	protected virtual void OnParentChanged(AbstractStep oldParent, AbstractStep newParent)
	{
	}

	/// <summary>
	/// A value holding the property's default.
	/// </summary>
	protected virtual StepPropertyValue BuildDefaultStepPropertyValue(Property property)
	{
		return new StepPropertyValue(property)
		{
			Value = property.DefaultValue
		};
	}

	/// <summary>
	/// Readies the step and its children for a run.
	/// </summary>
	internal virtual void Prepare()
	{
		foreach (AbstractStep child in Childs)
		{
			child.Prepare();
		}
	}

	/// <summary>
	/// After loading, each property value is joined again to its property, by name. Collections
	/// missing from the file are empty, as no constructor runs on load.
	/// </summary>
	[OnDeserialized]
	private void OnAbstractStepDeserialized(StreamingContext context)
	{
		_childs ??= new ObservableCollection<AbstractStep>();
		_propertyValues ??= new ObservableCollection<StepPropertyValue>();
		foreach (StepPropertyValue value in PropertyValues)
		{
			value.Property ??= Properties.FirstOrDefault((Property x) => x.Name == value.PropertyName);
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Disposes the children and drops the root event's handlers.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			foreach (AbstractStep child in Childs)
			{
				child.Dispose();
			}
			RootStepManipulationEvent = null;
		}
	}
}
