using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VALVINOR.Core;
using VALVINOR.Logic.Params;

namespace VALVINOR.Logic;

/// <summary>
/// Knows the activities: one instance of every concrete activity type with a public parameterless
/// constructor in the loaded assemblies. Assemblies loaded later (plug-in packages) are looked
/// through on the next call.
/// </summary>
public static class ActivityManager
{
	private static readonly object _sync = new object();

	private static readonly HashSet<Assembly> _scannedAssemblies = new HashSet<Assembly>();

	private static readonly Dictionary<string, Activity> _activities = new Dictionary<string, Activity>(StringComparer.Ordinal);

	/// <summary>
	/// Set by every assembly load, so that only then the loaded assemblies are looked through again.
	/// </summary>
	private static volatile bool _assembliesChanged = true;

	static ActivityManager()
	{
		AppDomain.CurrentDomain.AssemblyLoad += (_, _) => _assembliesChanged = true;
	}

	/// <summary>
	/// One instance of each known activity type.
	/// </summary>
	public static IReadOnlyList<Activity> Activities
	{
		get
		{
			lock (_sync)
			{
				Refresh();
				return _activities.Values.ToList();
			}
		}
	}

	public static IEnumerable<Type> ActivityTypes => Activities.Select((Activity x) => x.GetType());

	/// <summary>
	/// The known activity of that full type name; null when there is none.
	/// </summary>
	public static Activity FindActivity(string fullName)
	{
		if (fullName == null)
		{
			return null;
		}
		lock (_sync)
		{
			Refresh();
			return _activities.TryGetValue(fullName, out Activity activity) ? activity : null;
		}
	}

	public static Activity FindActivity(Type type)
	{
		return FindActivity(type?.FullName);
	}

	/// <summary>
	/// Known types for the serializers of scripts: the step and file types, and the types of every
	/// known activity's properties (which step property values may hold).
	/// </summary>
	public static IEnumerable<Type> SerializableTypes
	{
		get
		{
			HashSet<Type> types = new HashSet<Type>
			{
				typeof(RootStep),
				typeof(CommentStep),
				typeof(ExecutableStep),
				typeof(UnresolvedStep),
				typeof(Parameter),
				typeof(Variable),
				typeof(ExpressionArguments)
			};
			foreach (Activity activity in Activities)
			{
				foreach (Property property in activity.Properties)
				{
					Type type = property.Type;
					if (!type.IsInterface && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(object))
					{
						types.Add(type);
					}
				}
			}
			return types;
		}
	}

	private static void Refresh()
	{
		if (!_assembliesChanged)
		{
			return;
		}
		_assembliesChanged = false;
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			// Only this assembly and those built against it can hold activities.
			if (assembly.IsDynamic || !_scannedAssemblies.Add(assembly)
				|| (assembly != typeof(Activity).Assembly && !assembly.GetReferencedAssemblies().Any((AssemblyName x) => x.Name == typeof(Activity).Assembly.GetName().Name)))
			{
				continue;
			}
			foreach (Type type in GetLoadableTypes(assembly))
			{
				if (type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type.IsSubclassOf(typeof(Activity)) && type.GetConstructor(Type.EmptyTypes) != null)
				{
					try
					{
						_activities[type.FullName] = (Activity)Activator.CreateInstance(type);
					}
					catch (TargetInvocationException)
					{
						// An activity whose constructor fails is left out.
					}
				}
			}
		}
	}

	private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
	{
		try
		{
			return assembly.GetTypes();
		}
		catch (ReflectionTypeLoadException ex)
		{
			return ex.Types.Where((Type x) => x != null);
		}
		catch
		{
			return Type.EmptyTypes;
		}
	}
}
