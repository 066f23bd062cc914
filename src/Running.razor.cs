/*
 * Serves the /running route with a fixed page that shows an italic "running..." message, with no
 * state or parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace PririTia
{
    [Microsoft.AspNetCore.Components.Route("/running")]
    public partial class Running : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence 0 is the only frame; the string is inserted as raw HTML.
            builder.AddMarkupContent(0, "<div class=\"main-container\"><div class=\"main-content\"><i>running...</i></div></div>");
        }
    }
}
