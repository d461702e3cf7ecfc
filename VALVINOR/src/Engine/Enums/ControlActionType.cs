namespace VALVINOR.Engine.Enums
{
    /// <summary>
    /// Тип управления потоком после выполнения активности
    /// </summary>
    public enum ControlActionType
    {
        Default,
        Parent,
        ReturnFromContainer,
        Next,
        BreakOtherBranch,
        SmoothStop,
        Branch,
        NextBranch,
        ContinueLoop,
        BreakLoop,
        Return,
        Exception
    }
}
