using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Navigations;
using System.Text.Json;

using Microsoft.Maui.Controls;

namespace PririTia
{
    [Microsoft.AspNetCore.Components.Route("/running")]
    public partial class Running : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"main-container\"><div class=\"main-content\"><i>running...</i></div></div>");
        }
    }
}
