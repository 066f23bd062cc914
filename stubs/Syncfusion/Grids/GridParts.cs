// Stand-in for Syncfusion's grid child components, event args and enums: plain C#, written from their callers in src/
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Grids;

public enum SelectionType { Single, Multiple }
public enum ClipMode { Clip, Ellipsis, EllipsisWithTooltip }

public class RowSelectEventArgs<T> { public T Data { get; set; } }
public class RowDeselectEventArgs<T> { public T Data { get; set; } }

public class GridColumns : SfContent { }

public class GridColumn : SfChild
{
    [Parameter] public string Field { get; set; }
    [Parameter] public string HeaderText { get; set; }
    [Parameter] public string Width { get; set; }
    [Parameter] public string Format { get; set; }
    [Parameter] public ClipMode ClipMode { get; set; }
}

public class GridPageSettings : SfChild { [Parameter] public int PageSize { get; set; } = 12; }

public class GridSelectionSettings : SfChild { [Parameter] public SelectionType Type { get; set; } }

public class GridEvents<TValue> : SfChild
{
    [Parameter] public EventCallback<RowSelectEventArgs<TValue>> RowSelected { get; set; }
    [Parameter] public EventCallback<RowDeselectEventArgs<TValue>> RowDeselected { get; set; }
}
