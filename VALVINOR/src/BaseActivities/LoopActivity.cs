using VALVINOR.Core;

namespace VALVINOR.BaseActivities
{
    /// <summary>
    /// Базовая активность цикла
    /// </summary>
    [Core.Attributes.IsLoop(true)]
    [Core.Attributes.CanHasChilds(true)]
    public abstract class LoopActivity : Activity, IResettableActivity
    {
        /// <summary>
        /// True until the first Execute of a run; Next sets it back once CanIterate is false.
        /// </summary>
        private bool _isFirstIteration = true;

        /// <summary>
        /// Инициализация цикла
        /// </summary>
        public virtual void InitializeLoop()
        {
        }

        /// <summary>
        /// The first call initializes and later calls advance the iterator; every call then loads
        /// data. Three passes run InitializeLoop, IncrementIterator, IncrementIterator, each
        /// followed by GetDataForIteration.
        /// </summary>
        public override void Execute(int? optionID)
        {
            if (_isFirstIteration)
            {
                _isFirstIteration = false;
                InitializeLoop();
            }
            else
            {
                IncrementIterator();
            }

            GetDataForIteration();
        }

        /// <summary>
        /// Получение данных для следующего прохода цикла
        /// </summary>
        public abstract void GetDataForIteration();

        /// <summary>
        /// Увеличение итератора
        /// </summary>
        public abstract void IncrementIterator();

        /// <summary>
        /// Проверка возможности итерации
        /// </summary>
        public abstract bool CanIterate();

        /// <summary>
        /// Сброс состояния цикла перед выполнением.
        /// </summary>
        public virtual void Reset()
        {
        }

        public override Engine.ControlActions.ControlAction Next()
        {
            // Default is returned as long as another pass is possible.
            if (CanIterate())
                return VALVINOR.Engine.ControlActions.ControlAction.Default;

            _isFirstIteration = true;
            // Инициализацию, закрытие файлов и другие операции необходимо выполнять в переопределенном методе Reset().
            this.Reset();
            return VALVINOR.Engine.ControlActions.ControlAction.Next;
        }
    }
}
