/*
 * Collects per-step timings for a profiling run. Start empties Data and sets IsRunning,
 * ProfileStep folds each timing into its step's entry, and Stop clears IsRunning. Clone returns a
 * new list that holds the same entry objects.
 */
using VALVINOR.Core;
using VALVINOR.Engine.Profiling.Helpers;

namespace VALVINOR.Engine.Profiling;
public class Profiler : PropertyChangedCatcher
{
    private bool _isRunning;
    public bool IsRunning
    {
        get => _isRunning;
        private set
        {
            if (_isRunning == value)
                return;

            _isRunning = value;

            RaisePropertyChanged(nameof(IsRunning));
        }
    }

    public List<ProfilingData> Data { get; } = [];

    internal void ProfileStep(string scriptName, string scriptPath, string stepId, string stepTitle, long elapsedMilliseconds)
    {
        // Entries are found by StepId alone, so a later call with the same id keeps the first
        // call's script and title; for example, 30 ms and then 50 ms gives CallCount 2 and
        // TotalMilliseconds 80.
        var profilingData = Data.FirstOrDefault(x => x.StepId == stepId);

        if (profilingData == null)
        {
            profilingData = new ProfilingData(scriptName, scriptPath, stepId, stepTitle);
            Data.Add(profilingData);
        }

        profilingData.CallCount++;
        profilingData.TotalMilliseconds += elapsedMilliseconds;
    }

    public void Start()
    {
        Data.Clear();

        IsRunning = true;
        RaisePropertyChanged(nameof(IsRunning));
    }

    public void Stop()
    {
        IsRunning = false;
        RaisePropertyChanged(nameof(IsRunning));
    }

    public Profiler Clone()
    {
        var profiler = new Profiler();
        profiler.Data.AddRange(Data);

        return profiler;
    }
}
