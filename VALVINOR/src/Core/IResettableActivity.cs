namespace VALVINOR.Core
{
    /// <summary>
    /// An activity whose state is reset before it runs again.
    /// </summary>
    public interface IResettableActivity
    {
        void Reset();
    }
}
