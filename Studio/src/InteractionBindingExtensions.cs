/*
 * Adapter overloads of BindInteraction. Each wraps a handler written against the
 * InteractionContext class in one that InteractionBindingMixins accepts, casting the context it
 * receives. One overload takes a task-returning handler, the other an observable-returning one.
 */
using ReactiveUI;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Studio;

/// <summary>
/// BindInteraction for handlers that take the InteractionContext class, as the studio's views
/// write them; ReactiveUI 20 passes its handlers the IInteractionContext interface of that class.
/// </summary>
public static class InteractionBindingExtensions
{
    /// <summary>
    /// The cast throws InvalidCastException if a context of any other IInteractionContext type
    /// arrives.
    /// </summary>
    public static IDisposable BindInteraction<TViewModel, TView, TInput, TOutput>(this TView view, TViewModel? viewModel,
        Expression<Func<TViewModel, IInteraction<TInput, TOutput>>> propertyName,
        Func<InteractionContext<TInput, TOutput>, Task> handler)
        where TViewModel : class
        where TView : class, IViewFor
        => InteractionBindingMixins.BindInteraction(view, viewModel, propertyName,
            (IInteractionContext<TInput, TOutput> context) => handler((InteractionContext<TInput, TOutput>)context));

    /// <summary>
    /// The same adaptation, for handlers that return an observable of any element type.
    /// </summary>
    public static IDisposable BindInteraction<TViewModel, TView, TInput, TOutput, TDontCare>(this TView view, TViewModel? viewModel,
        Expression<Func<TViewModel, IInteraction<TInput, TOutput>>> propertyName,
        Func<InteractionContext<TInput, TOutput>, IObservable<TDontCare>> handler)
        where TViewModel : class
        where TView : class, IViewFor
        => InteractionBindingMixins.BindInteraction(view, viewModel, propertyName,
            (IInteractionContext<TInput, TOutput> context) => handler((InteractionContext<TInput, TOutput>)context));
}
