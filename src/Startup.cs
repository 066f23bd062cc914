/*
 * Two Blazor routing components render the same tree. It holds a dialog provider, then a Router
 * over this assembly that shows matched pages inside MainLayout and unmatched ones as a "Page not
 * found" message inside MainError. MainRouter also, on initialization, passes the current
 * synchronization context to aeCore and to the application object, along with its
 * NavigationManager. After its first render it navigates to its Url parameter, or to the root.
 * PopupRouter keeps only the tree and neither records the context nor navigates.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Syncfusion.Blazor.Popups;

namespace PririTia
{
    public class MainRouter : ComponentBase
    {
        /// <summary>
        /// Route to open once the first render is done; null sends the page to "/".
        /// </summary>
        [Parameter]
        public string Url { get; set; }

        [Inject]
        private NavigationManager nm { get; set; } = null;
        [Inject]
        private aeCore Core { get; set; } = null;

        /// <summary>
        /// The tree is built by hand; Blazor diffs renders by these sequence numbers, so each call
        /// site must keep its own constant number.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Sits beside the Router rather than inside it, so it is not replaced when the routed
            // page changes.
            __builder.OpenComponent<SfDialogProvider>(0);
            __builder.CloseComponent();
            __builder.AddMarkupContent(1, "\r\n\r\n");
            __builder.OpenComponent<Router>(2);
            // Routes are looked up only in the assembly that holds this class.
            __builder.AddComponentParameter(3, "AppAssembly", GetType().Assembly);
            __builder.AddAttribute(4, "Found", (Microsoft.AspNetCore.Components.RenderFragment<RouteData>)((RouteData routeData) => (Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                __builder2.OpenComponent<RouteView>(5);
                __builder2.AddComponentParameter(6, "RouteData", routeData);
                // Used for pages that declare no layout of their own.
                __builder2.AddComponentParameter(7, "DefaultLayout", typeof(MainLayout));
                __builder2.CloseComponent();
            }));
            __builder.AddAttribute(8, "NotFound", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                __builder2.OpenComponent<LayoutView>(9);
                __builder2.AddComponentParameter(10, "Layout", typeof(MainError));
                __builder2.AddAttribute(11, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) =>
                {
                    __builder3.AddMarkupContent(12, "<p>Page not found</p>");
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }

        // The live page (again for a reloaded one): the program's UI context and its windows follow it.
        protected override void OnInitialized()
        {
            // Stored here so that later code can post work back onto the context that is current
            // while this component initializes.
            aeCore.AeSyncContext = SynchronizationContext.Current;
            Microsoft.Maui.Controls.Application.Current.Context = SynchronizationContext.Current;
            Microsoft.Maui.Controls.Application.Current.Navigator = nm;
        }

        protected override void OnAfterRender(bool firstRender)
        {
            // OnAfterRender runs after every render, so the navigation below happens once per
            // component instance.
            if (!firstRender)
            {
                return;
            }

            // With Url = "/orders" the first render ends on "/orders"; with Url unset it ends on
            // "/".
            if (Url != null)
            {
                nm.NavigateTo(Url);
            }
            else
                nm.NavigateTo("/");
        }
    }

    public class PopupRouter : ComponentBase
    {
        [Inject]
        private NavigationManager navManager { get; set; } = null;

        /// <summary>
        /// Same tree and sequence numbers as MainRouter, but with no startup navigation and no
        /// context hand-off.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<SfDialogProvider>(0);
            __builder.CloseComponent();
            __builder.AddMarkupContent(1, "\r\n\r\n");
            __builder.OpenComponent<Router>(2);
            __builder.AddComponentParameter(3, "AppAssembly", GetType().Assembly);
            __builder.AddAttribute(4, "Found", (Microsoft.AspNetCore.Components.RenderFragment<RouteData>)((RouteData routeData) => (Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                __builder2.OpenComponent<RouteView>(5);
                __builder2.AddComponentParameter(6, "RouteData", routeData);
                __builder2.AddComponentParameter(7, "DefaultLayout", typeof(MainLayout));
                __builder2.CloseComponent();
            }));
            __builder.AddAttribute(8, "NotFound", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                __builder2.OpenComponent<LayoutView>(9);
                __builder2.AddComponentParameter(10, "Layout", typeof(MainError));
                __builder2.AddAttribute(11, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) =>
                {
                    __builder3.AddMarkupContent(12, "<p>Page not found</p>");
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }
}
