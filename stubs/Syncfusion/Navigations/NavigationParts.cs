// Stand-in for Syncfusion's accordion and tab items and ExpandMode: plain C#, written from their callers in src/
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Navigations;

public enum ExpandMode { Single, Multiple }

public class AccordionItems : SfContent { }
public class TabItems : SfContent { }

public class AccordionItem : SfChild
{
    [Parameter] public RenderFragment HeaderTemplate { get; set; }
    [Parameter] public RenderFragment ContentTemplate { get; set; }
    [Parameter] public bool Expanded { get; set; }
}

public class TabItem : SfChild
{
    [Parameter] public RenderFragment HeaderTemplate { get; set; }
    [Parameter] public RenderFragment ContentTemplate { get; set; }
}
