// Stand-in for Syncfusion's drop-down base, child settings, event args and enums: plain C#, written from their callers in src/
using System.Collections.Specialized;
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.DropDowns;

public enum SelectionMode { Single, Multiple }
public enum FilterType { Contains }

public class SelectEventArgs<T> { public T ItemData { get; set; } }
public class ClosedEventArgs { }
public class ListBoxChangeEventArgs<TValue, TItem> { public TValue Value { get; set; } }

public abstract class FieldSettings : SfChild
{
    [Parameter] public string Text { get; set; }
    [Parameter] public string Value { get; set; }
}
public class DropDownListFieldSettings : FieldSettings { }
public class ListBoxFieldSettings : FieldSettings { }

public class ListBoxSelectionSettings : SfChild
{
    [Parameter] public SelectionMode Mode { get; set; } = SelectionMode.Multiple;
    [Parameter] public bool ShowCheckbox { get; set; }
}

public class DropDownListEvents<TValue, TItem> : SfChild
{
    [Parameter] public EventCallback<SelectEventArgs<TItem>> OnValueSelect { get; set; }
    [Parameter] public EventCallback<ClosedEventArgs> Closed { get; set; }
}

public class ListBoxEvents<TValue, TItem> : SfChild
{
    [Parameter] public EventCallback<ListBoxChangeEventArgs<TValue, TItem>> ValueChange { get; set; }
}

public abstract class SfDropDownBase<TItem> : ComponentBase, IParent, IDisposable
{
    [Parameter] public IEnumerable<TItem> DataSource { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> HtmlAttributes { get; set; }

    internal List<TItem> Items = new();
    internal readonly List<SfChild> Parts = new();
    private IEnumerable<TItem> source;
    private List<TItem> sourceItems;

    void IParent.Register(object part, bool add)
    {
        if (add) Parts.Add((SfChild)part); else Parts.Remove((SfChild)part);
        StateHasChanged();
    }

    internal T Part<T>() => Parts.OfType<T>().LastOrDefault();

    protected override void OnParametersSet()
    {
        var items = DataSource?.ToList() ?? new();
        if (ReferenceEquals(DataSource, source) && sourceItems != null && items.SequenceEqual(sourceItems)) return;
        if (!ReferenceEquals(DataSource, source))
        {
            if (source is INotifyCollectionChanged old) old.CollectionChanged -= SourceChanged;
            if (DataSource is INotifyCollectionChanged now) now.CollectionChanged += SourceChanged;
        }
        source = DataSource;
        sourceItems = items;
        Items = items.ToList();
    }

    // A bound observable collection is followed as it changes, as Syncfusion's data binding does.
    private void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        sourceItems = source.ToList();
        Items = sourceItems.ToList();
    }

    public void Dispose()
    {
        if (source is INotifyCollectionChanged old) old.CollectionChanged -= SourceChanged;
    }

    internal object ValueOf(TItem item) => Reflect.Get(item, Part<FieldSettings>()?.Value);
    internal string TextOf(TItem item) => Reflect.Get(item, Part<FieldSettings>()?.Text ?? Part<FieldSettings>()?.Value)?.ToString();

    public Task AddItemsAsync(IEnumerable<TItem> items)
    {
        Items.AddRange(items ?? Enumerable.Empty<TItem>());
        StateHasChanged();
        return Task.CompletedTask;
    }

    public Task RemoveItemAsync(IEnumerable<TItem> items)
    {
        foreach (var item in (items ?? Enumerable.Empty<TItem>()).ToList()) Items.Remove(item);
        StateHasChanged();
        return Task.CompletedTask;
    }

    public IEnumerable<TItem> GetDataList() => Items.ToList();
}
