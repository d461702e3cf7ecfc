using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Engine
{
    /// <summary>
    /// Lets activities wait while a run is paused. The default token has no source and never waits.
    /// </summary>
    public readonly struct PauseToken
    {
        private readonly PauseTokenSource _source;

        internal PauseToken(PauseTokenSource source) { _source = source; }

        public bool IsPaused => _source?.IsPaused ?? false;

        /// <summary>
        /// Completes at once unless paused; otherwise when the pause ends.
        /// </summary>
        public Task WaitWhilePausedAsync() => _source?.WaitWhilePausedAsync() ?? Task.CompletedTask;
    }

    /// <summary>
    /// Pauses and resumes the holders of its tokens.
    /// </summary>
    public class PauseTokenSource
    {
        private readonly object _sync = new();
        private TaskCompletionSource _resumed;

        public PauseToken Token => new(this);

        public bool IsPaused
        {
            get { lock (_sync) return _resumed != null; }
            set
            {
                lock (_sync)
                {
                    if (value == (_resumed != null))
                        return;
                    if (value)
                    {
                        _resumed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
                    }
                    else
                    {
                        _resumed.SetResult();
                        _resumed = null;
                    }
                }
            }
        }

        internal Task WaitWhilePausedAsync()
        {
            lock (_sync) return _resumed?.Task ?? Task.CompletedTask;
        }
    }
}
