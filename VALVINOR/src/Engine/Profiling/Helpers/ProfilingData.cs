/*
 * Holds the accumulated timing for one profiled step: the script and step fields are fixed when it
 * is built, and the profiler, inside the assembly, raises the call count and total elapsed
 * milliseconds.
 */
namespace VALVINOR.Engine.Profiling.Helpers;
public class ProfilingData
{
    public string ScriptName { get; private set; }
    public string ScriptPath { get; private set; }

    public string StepId { get; private set; }
    public string StepTitle { get; private set; }

    public int CallCount { get; internal set; }
    public long TotalMilliseconds { get; internal set; }

    internal ProfilingData(string scriptName, string scriptPath, string stepId, string stepTitle)
    {
        ScriptName = scriptName;
        ScriptPath = scriptPath;
        StepId = stepId;
        StepTitle = stepTitle;
    }
}
