/*
 * Wraps an XPath node for display. It keeps a live, sorted collection of attribute view models and
 * mirrors the node's XPath text. Both streams are connected only while the view model is
 * activated. Toggling an attribute re-sorts the list so enabled attributes come first.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using BR.XPath;
using DynamicData;
using DynamicData.Binding;
using EVVIVIO.Recorder.Options;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Collections.ObjectModel;

namespace EVVIVIO.Recorder.Mvvm.ViewModels;

public sealed class XPathNodeViewModel : ActivatableViewModel
{
    private readonly XPathNode _xPathNode;
    private readonly IRecorderApplicationOptions _applicationOptions;
    private readonly ReadOnlyObservableCollection<XPathAttributeViewModel> _attributes;

    #region Constructors

    /// <summary>
    /// Основной конструктор
    /// </summary>
    /// <param name="xPathNode"></param>
    public XPathNodeViewModel(XPathNode xPathNode, IRecorderApplicationOptions applicationOptions)
    {
        _xPathNode = xPathNode;
        _applicationOptions = applicationOptions;

        // Switch starts over whenever the node's Attributes collection is replaced. Skip(1) drops
        // the current value emitted on subscription, so only real IsEnabled toggles refresh the
        // sort. Sorting descending by a bool puts true, the enabled attributes, first.
        var attributesChangeSet = _xPathNode.WhenAnyValue(x => x.Attributes)
            .Select(attributes => attributes.AsObservableChangeSet())
            .Switch()
                .Transform(attribute => new XPathAttributeViewModel(attribute, _applicationOptions))
                .AutoRefreshOnObservable(a => a.WhenAnyValue(x => x.IsEnabled).DistinctUntilChanged().Skip(1))
                .Sort(SortExpressionComparer<XPathAttributeViewModel>
                    .Descending(a => a.IsEnabled))
                .Bind(out _attributes);

        // Replay(1) holds the stream until Connect is called during activation, and any later
        // subscriber still gets the latest XPath.
        var xpathObservable = _xPathNode.WhenAnyValue(x => x.XPath)
            .Replay(1);

        xpathObservable.ToPropertyEx(this, x => x.XPath);

        this.WhenActivated(d =>
        {
            xpathObservable.Connect()
                .DisposeWith(d);

            // The sorted collection fills only after this subscription, so it is empty before the
            // first activation.
            attributesChangeSet
                .Subscribe()
                .DisposeWith(d);
        });
    }

    #endregion

    #region Properties

    /// <summary>
    /// Атрибуты узла в XPath
    /// </summary>
    public ReadOnlyObservableCollection<XPathAttributeViewModel> SortedAttributes
        => _attributes;

    /// <summary>
    /// Наименование узла
    /// </summary>
    public string Name => _xPathNode.Name;

    /// <summary>
    /// Текст XPath
    /// </summary>
    [ObservableAsProperty]
    public string? XPath { get; }

    /// <summary>
    /// The model setter is called directly, so a change notification is raised here by hand for
    /// bindings.
    /// </summary>
    public bool IsEnabled
    {
        get => _xPathNode.IsEnabled;
        set
        {
            _xPathNode.IsEnabled = value;
            this.RaisePropertyChanged(nameof(IsEnabled));
        }
    }

    #endregion
}
