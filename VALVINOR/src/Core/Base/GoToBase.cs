using VALVINOR.Core.Attributes;

namespace VALVINOR.Core.Base
{
    /// <summary>
    /// Base of the activities that jump to another step. The step's GoToTargetId reads the
    /// property marked <see cref="IsStepIDChooser"/>.
    /// </summary>
    public abstract class GoToBase : Activity
    {
        /// <summary>
        /// ID шага, к которому нужно перейти
        /// </summary>
        [IsStepIDChooser]
        [ScreenName("Target step")]
        public string TargetStepId { get; set; }
    }
}
