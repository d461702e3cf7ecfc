using VALVINOR.Core.Attributes;

namespace VALVINOR.Core.Base
{
    /// <summary>
    /// Контейнер, исключения дочерних шагов которого обрабатываются (the executable step reports it
    /// through IsTryCatch).
    /// </summary>
    [ScreenName("Try / Catch")]
    [CanHasChilds(true)]
    public class TryCatch : Activity
    {
        /// <summary>
        /// The container itself does nothing; its children run after it.
        /// </summary>
        public override void Execute(int? optionID)
        {
        }
    }
}
