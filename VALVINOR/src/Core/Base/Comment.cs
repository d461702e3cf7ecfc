using VALVINOR.Core.Attributes;

namespace VALVINOR.Core.Base
{
    /// <summary>
    /// Комментарий: its steps are CommentSteps, which never run.
    /// </summary>
    [ScreenName("Comment")]
    public class Comment : Activity
    {
        /// <summary>
        /// Nothing to do: a comment only documents the script.
        /// </summary>
        public override void Execute(int? optionID)
        {
        }
    }
}
