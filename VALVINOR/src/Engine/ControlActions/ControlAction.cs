using VALVINOR.Core;
using VALVINOR.Engine.Enums;
using System;

namespace VALVINOR.Engine.ControlActions
{
    /// <summary>
    /// Класс с информацией по управлению потоком
    /// </summary>
    public class ControlAction
    {
        /// <summary>
        /// Blocks creating an action without a type. Instances come from the static members below,
        /// or from derived types through the protected constructor. Every static property returns a
        /// new instance, so setting StepID or Context on one never affects another.
        /// </summary>
        private ControlAction() { }
        /// <summary>
        /// Возвращение ControlActionType.Default
        /// </summary>
        public static ControlAction Default { get { return new ControlAction(ControlActionType.Default); } }
        /// <summary>
        /// Возвращение ControlActionType.Parent
        /// </summary>
        public static ControlAction Parent { get { return new ControlAction(ControlActionType.Parent); } }
        /// <summary>
        /// Возвращение ControlActionType.ReturnFromContainer
        /// </summary>
        public static ControlAction ReturnFromContainer { get { return new ControlAction(ControlActionType.ReturnFromContainer); } }
        /// <summary>
        /// Возвращение ControlActionType.Next
        /// </summary>
        public static ControlAction Next { get { return new ControlAction(ControlActionType.Next); } }
        /// <summary>
        /// Возвращение ControlActionType.BreakOtherBranch
        /// </summary>
        public static ControlAction BreakOtherBranch { get { return new ControlAction(ControlActionType.BreakOtherBranch); } }
        /// <summary>
        /// Возвращение ControlActionType.SmoothStop
        /// </summary>
        public static ControlAction SmoothStop { get { return new ControlAction(ControlActionType.SmoothStop); } }
        /// <summary>
        /// Возвращение ControlActionType.Branch с типом T
        /// </summary>
        public static ControlAction Branch<T>(object branchData = null) where T : Activity
        {
            // Branch with a single activity type to look for. branchData is stored unchanged in
            // BranchData, and is null when omitted.
            return new ControlAction(ControlActionType.Branch) { BranchTypes = new Type[] { typeof(T) }, BranchData = branchData };
        }
        /// <summary>
        /// Возвращение ControlActionType.Branch с двумя типами: T1, T2
        /// </summary>
        public static ControlAction Branch<T1, T2>(object branchData = null) where T1 : Activity where T2 : Activity
        {
            // Both types are kept in the order given, T1 first.
            return new ControlAction(ControlActionType.Branch) { BranchTypes = new Type[] { typeof(T1), typeof(T2) }, BranchData = branchData };
        }
        /// <summary>
        /// Возвращение ControlActionType.NextBranch с двумя типами: T1, T2
        /// </summary>
        public static ControlAction NextBranch<T1, T2>(object branchData = null) where T1 : Activity where T2 : Activity
        {
            // Same shape as Branch<T1, T2>, differing only in the action type.
            return new ControlAction(ControlActionType.NextBranch) { BranchTypes = new Type[] { typeof(T1), typeof(T2) }, BranchData = branchData };
        }

        /// <summary>
        /// Возвращение ControlActionType.ContinueLoop
        /// </summary>
        public static ControlAction ContinueLoop { get { return new ControlAction(ControlActionType.ContinueLoop); } }
        /// <summary>
        /// Возвращение ControlActionType.BreakLoop
        /// </summary>
        public static ControlAction BreakLoop { get { return new ControlAction(ControlActionType.BreakLoop); } }
        /// <summary>
        /// Возвращение ControlActionType.Return
        /// </summary>
        public static ControlAction Return { get { return new ControlAction(ControlActionType.Return); } }
        /// <summary>
        /// Возвращение ControlActionType.Exception
        /// </summary>
        public static ControlAction Exception { get { return new ControlAction(ControlActionType.Exception); } }

        /// <summary>
        /// ID шага, к которому нужно перейти
        /// </summary>
        public string StepID { get; set; }

        /// <summary>
        /// Контекст
        /// </summary>
        public Context Context { get; set; }

        /// <summary>
        /// Тип управления потоком
        /// </summary>
        public ControlActionType ControlActionType { get; private set; }
        /// <summary>
        /// Типы активностей, объекты вида которых нужно найти для перехода
        /// </summary>
        public Type[] BranchTypes { get; private set; }
        /// <summary>
        /// Данные отвечтки для обработки перехода на ветку
        /// </summary>
        public object BranchData { get; private set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="actionType"></param>
        protected ControlAction(ControlActionType actionType) { ControlActionType = actionType; }
    }
}
