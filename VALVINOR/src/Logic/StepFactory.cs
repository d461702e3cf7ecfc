/*
 * Chooses the step class for an activity given as an instance, a type or a name. A comment yields
 * a CommentStep; anything else yields an ExecutableStep, which resolves and clones the activity.
 */
using System;
using VALVINOR.Core;
using VALVINOR.Core.Base;
using BR.Enums;
using VALVINOR.Logic.Steps;
using BR.Properties;

namespace VALVINOR.Logic;

public static class StepFactory
{
	public static AbstractStep Create(Activity activity)
	{
		// Uses an "is" test, so subclasses of Comment also become comment steps, unlike the exact
		// type and name checks below.
		if (activity is Comment)
		{
			return new CommentStep();
		}
		return new ExecutableStep(activity);
	}

	public static AbstractStep Create(Type activityType)
	{
		if (activityType == typeof(Comment))
		{
			return new CommentStep();
		}
		return new ExecutableStep(activityType);
	}

	public static AbstractStep Create(string activityName)
	{
		if (activityName == "Comment")
		{
			return new CommentStep();
		}
		return new ExecutableStep(activityName);
	}
}
