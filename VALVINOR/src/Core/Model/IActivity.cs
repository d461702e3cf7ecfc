using VALVINOR.Engine.ControlActions;

namespace VALVINOR.Core.Model
{
    /// <summary>
    /// What the engine runs: an action, then the flow decision that follows it.
    /// </summary>
    public interface IActivity
    {
        /// <summary>
        /// Запуск действия с выбранным вариантом
        /// </summary>
        void Execute(int? optionID);

        /// <summary>
        /// Управление потоком после выполнения
        /// </summary>
        ControlAction Next();
    }
}
