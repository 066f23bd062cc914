/*
 * Builds the QuickFunctions dialog: a header with status text and a refresh button, an accordion
 * of six panels (Overview, Pivot, Arrange, Filter, Sort / Count, Write to Text File), and a footer
 * with Help, OK and Cancel. Most inputs are two-way bound to members of the class, so an edit
 * writes its value straight back and the component renders again with it. Each button sends a
 * fixed key string to the shared OnButtonClick handler, and selection events in drop-downs and
 * list boxes go to their own handlers. Three members, IsBusy, ShowPivotOptions and ArrangeMode,
 * decide which blocks appear on a given render.
 */
using Syncfusion.Blazor.DropDowns;

namespace PririTia
{
    public partial class QuickFunctions : Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// Runs on every render and emits the current state as a tree of frames, which the
        /// framework compares with the previous render to update the page. The first integer in
        /// each builder call is a sequence number that ties a frame to its call in this method, and
        /// the comparison matches frames by that number. Each number must therefore stay attached
        /// to its call: a new call needs its own number, and existing numbers should not be
        /// shuffled. Every OpenElement or OpenComponent must be closed by a matching CloseElement
        /// or CloseComponent in the same nesting order.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Outer container for the whole dialog. It holds the header, the scrolling content
            // area and the footer, and is closed by the last CloseElement in the method. A Close
            // dropped or moved anywhere in between would make the later blocks nest inside the
            // wrong parent.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "aewiz-container");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "aewiz-header");
            // AddMarkupContent inserts this HTML string as it stands and treats it as a single
            // unit, so it suits fixed text such as the title. The whitespace-only markup strings
            // used throughout keep the spacing between inline elements the same as in the markup
            // layout.
            __builder.AddMarkupContent(4, "<div style=\"align-self:center;\"><b>Quick Functions</b></div>\r\n        ");
            __builder.OpenElement(5, "div");
            // The inline style is built by concatenation. For example, a StatusStyle of
            // "color:red;" produces "align-self:center; color:red;". A null StatusStyle leaves
            // just "align-self:center; ", because C# string concatenation treats null as an empty
            // string.
            __builder.AddAttribute(6, "style", "align-self:center; " + (StatusStyle));
            // AddContent writes StatusMessage as encoded text, not markup, so any angle brackets
            // in the message show literally instead of becoming HTML.
            __builder.AddContent(7, StatusMessage);
            __builder.CloseElement();
            __builder.AddMarkupContent(8, "\r\n        ");
            __builder.OpenElement(9, "button");
            // The lambda sends the key "ButtonRefresh_Click" to OnButtonClick. The callback is
            // created with this component as its receiver, so the component renders again after
            // the handler finishes. That new render re-reads every bound member and conditional
            // flag below.
            __builder.AddAttribute(10, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnButtonClick((string)("ButtonRefresh_Click"))));
            __builder.AddAttribute(11, "class", "ae-button-refresh");
            __builder.AddAttribute(12, "title", "refresh");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(13, "\r\n\r\n    ");
            __builder.OpenElement(14, "div");
            __builder.AddAttribute(15, "class", "aewiz-content");
            __builder.AddAttribute(16, "style", "padding:10px;");
            // While IsBusy is true, a spinner is placed above the accordion. The accordion itself
            // is still rendered, and nothing in this method disables its inputs while the spinner
            // is visible.
            if (IsBusy)
            {
                __builder.AddMarkupContent(17, "<div class=\"spinner-border text-primary\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>");
            }
            // ExpandMode.Single lets only one accordion item be open at a time, so opening one
            // panel collapses the panel that was open. Items appear in the order they are opened
            // inside the AccordionItems content below.
            __builder.OpenComponent<global::Syncfusion.Blazor.Navigations.SfAccordion>(18);
            __builder.AddComponentParameter(19, "ExpandMode", (object)global::Syncfusion.Blazor.Navigations.ExpandMode.Single);
            // Each nested RenderFragment lambda gets its own builder (__builder2 through
            // __builder5) and runs when the child component renders that fragment, not at this
            // point in the method. Any member read inside a lambda is therefore read at that later
            // moment, which is why the conditionals inside the panels see the same state as the
            // rest of the render.
            __builder.AddAttribute(20, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::Syncfusion.Blazor.Navigations.AccordionItems>(21);
                __builder2.AddAttribute(22, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Navigations.AccordionItem>(23);
                    __builder3.AddAttribute(24, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(25, "Overview");
                    }
                    ));
                    __builder3.AddAttribute(26, "ContentTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        // The Overview panel is fixed markup with no bindings or handlers.
                        // Changing its wording affects no other code.
                        __builder4.AddMarkupContent(27, "<div class=\"ae-grid\" style=\"grid-template-rows:auto auto auto 1fr; grid-template-columns:auto 1fr auto;\"><div style=\"grid-row:1; grid-column:1; align-self: center;\">Quick Functions</div>\r\n                            <div style=\"grid-row:2; grid-column:1; align-self: center;\">Modify your data using these optional functions before exporting into your file. \r\n                                The functions are always executed in order (top-down). Preview your changes at any time by clicking the Refresh button (upper right).</div>\r\n                            <div style=\"grid-row:3;grid-column:1;align-self:center;background-color:#C0FFC0;\">Interim results are shown in a temporary (green) sheet so you can see the effect of various function options. \r\n                                The temporary sheet may contain only a sample of the actual results; your exported file will contain all the data available.</div></div>");
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(28, "\r\n                ");
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Navigations.AccordionItem>(29);
                    __builder3.AddAttribute(30, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(31, "Pivot");
                    }
                    ));
                    __builder3.AddAttribute(32, "ContentTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        // Pivot panel grid. The first two rows, the By Name checkbox and the pivot
                        // column drop-down, are always shown. The remaining rows exist only while
                        // ShowPivotOptions is true.
                        __builder4.OpenElement(33, "div");
                        __builder4.AddAttribute(34, "class", "ae-grid");
                        __builder4.AddAttribute(35, "style", "grid-template-rows:auto auto auto auto auto auto 1fr; grid-template-columns:auto 1fr auto;");
                        __builder4.AddMarkupContent(36, "<div style=\"grid-row:1; align-self: center;\"><b>Pivot to Columns</b></div>\r\n                            ");
                        __builder4.OpenElement(37, "div");
                        __builder4.AddAttribute(38, "style", "grid-row:1;grid-column:2/span 2;");
                        // The By Name checkbox binds Checked to PivotByName in both directions:
                        // Checked passes the value in, and CheckedChanged writes the new value
                        // back. The onchange attribute also wires OnPivotByNameChanged to the same
                        // toggle, so that handler runs separately from the binding that updates
                        // PivotByName.
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Buttons.SfCheckBox<bool>>(39);
                        __builder4.AddAttribute(40, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnPivotByNameChanged));
                        __builder4.AddComponentParameter(41, "Label", "By Name");
                        __builder4.AddComponentParameter(42, "Checked", PivotByName);
                        __builder4.AddComponentParameter(43, "CheckedChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => PivotByName = __value, PivotByName)));
                        // CheckedExpression tells the checkbox which member it is bound to, which
                        // form validation uses to identify the field. It must name the same member
                        // as Checked and CheckedChanged, or validation messages would be tied to
                        // the wrong field.
                        __builder4.AddComponentParameter(44, "CheckedExpression", (System.Linq.Expressions.Expression<System.Func<bool>>)(() => PivotByName));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(45, "\r\n                            ");
                        __builder4.OpenElement(46, "div");
                        __builder4.AddAttribute(47, "style", "grid-row:2;grid-column:1/span 3;");
                        // This drop-down receives PivotColumn through Value but has no
                        // ValueChanged, so the binding is one-way. PivotColumn changes only when
                        // OnPivotColumnSelected, or other class code, assigns it. Its choices come
                        // from PivotColumnList, and the popup is capped at 300px.
                        __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfDropDownList<string, string>>(48);
                        __builder4.AddComponentParameter(49, "PopupHeight", (object)("300px"));
                        __builder4.AddComponentParameter(50, "DataSource", (object)(PivotColumnList));
                        __builder4.AddComponentParameter(51, "Value", (object)PivotColumn);
                        __builder4.AddAttribute(52, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            // DropDownListEvents is a child component that registers the
                            // drop-down's event callbacks. Here it routes the select event to
                            // OnPivotColumnSelected with a SelectEventArgs of string. The
                            // TypeCheck wrapper only enforces the callback's type.
                            __builder5.OpenComponent<global::Syncfusion.Blazor.DropDowns.DropDownListEvents<string, string>>(53);
                            __builder5.AddComponentParameter(54, "OnValueSelect", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<global::Syncfusion.Blazor.DropDowns.SelectEventArgs<string>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Syncfusion.Blazor.DropDowns.SelectEventArgs<string>>(this, OnPivotColumnSelected)));
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        // ShowPivotOptions gates the remaining pivot rows: Columns to Keep with
                        // its delete button, Cell Values, and Aggregation. When it is false, none
                        // of these components exist, their handlers cannot fire, and
                        // listPivotKeepColumns is not assigned by this render.
                        if (ShowPivotOptions)
                        {
                            __builder4.OpenElement(55, "div");
                            __builder4.AddAttribute(56, "class", "ae-grid0");
                            __builder4.AddAttribute(57, "style", "grid-row:3;grid-column:1/span 3;grid-template-columns:1fr auto auto;");
                            __builder4.AddMarkupContent(58, "<div style=\"grid-column:1; align-self: center;\"><b>Columns to Keep</b></div>\r\n                                    ");
                            __builder4.AddMarkupContent(59, "<div style=\"grid-column:2;justify-self:end; color:forestgreen;\">drag and drop to reorder</div>\r\n                                    ");
                            __builder4.OpenElement(60, "button");
                            __builder4.AddAttribute(61, "style", "grid-column:3; align-self: center;");
                            __builder4.AddAttribute(62, "class", "ae-button-delete");
                            __builder4.AddAttribute(63, "title", "delete");
                            // The delete button sends "ListPivotKeepColumnsDelete_Click" to
                            // OnButtonClick. This is the only button in the Columns to Keep block.
                            __builder4.AddAttribute(64, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnButtonClick((string)("ListPivotKeepColumnsDelete_Click"))));
                            __builder4.CloseElement();
                            __builder4.CloseElement();
                            __builder4.AddMarkupContent(65, "\r\n                                ");
                            __builder4.OpenElement(66, "div");
                            __builder4.AddAttribute(67, "style", "grid-row:4;grid-column:1/span 3;");
                            // Multi-select list box for the columns to keep, 200px tall. It takes
                            // its items from PivotKeepColumnList and binds the selected items, as
                            // a string array, to PivotKeepColumnsSelected in both directions.
                            // AllowDragAndDrop lets the user reorder the items inside the list
                            // box, as the "drag and drop to reorder" label above it says.
                            __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfListBox<string[], string>>(68);
                            __builder4.AddComponentParameter(69, "DataSource", (object)PivotKeepColumnList);
                            __builder4.AddComponentParameter(70, "Height", (object)"200px");
                            __builder4.AddComponentParameter(71, "AllowDragAndDrop", (object)true);
                            __builder4.AddComponentParameter(72, "Value", (object)PivotKeepColumnsSelected);
                            __builder4.AddComponentParameter(73, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string[]>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => PivotKeepColumnsSelected = __value, PivotKeepColumnsSelected)));
                            __builder4.AddComponentParameter(74, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string[]>>)(() => PivotKeepColumnsSelected));
                            __builder4.AddAttribute(75, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                // ListBoxSelectionSettings with SelectionMode.Multiple allows
                                // several keep-columns to be selected at once. The selected items
                                // arrive together in the string array bound to
                                // PivotKeepColumnsSelected.
                                __builder5.OpenComponent<global::Syncfusion.Blazor.DropDowns.ListBoxSelectionSettings>(76);
                                __builder5.AddComponentParameter(77, "Mode", (object)global::Syncfusion.Blazor.DropDowns.SelectionMode.Multiple);
                                __builder5.CloseComponent();
                            }
                            ));
                            // Stores the list box instance in listPivotKeepColumns when the
                            // component is created during rendering. Other class code uses this
                            // field to reach the component itself, not just its bound selection.
                            // The field is not set before the first render in which
                            // ShowPivotOptions is true.
                            __builder4.AddComponentReferenceCapture(78, (__value) => {
                                listPivotKeepColumns = (SfListBox<string[], string>)__value;
                            }
                            );
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                            __builder4.AddMarkupContent(79, "<div style=\"grid-row:5;grid-column:1/span 3; align-self: center;\"><b>Cell Values</b></div>                        \r\n                                ");
                            __builder4.OpenElement(80, "div");
                            __builder4.AddAttribute(81, "style", "grid-row:6;grid-column:1/span 3;");
                            // Cell Values drop-down. Like the pivot column list, it is one-way:
                            // Value shows PivotValueColumn, and the only route for a user's choice
                            // back into the class is the OnPivotValueColumnSelected select
                            // handler.
                            __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfDropDownList<string, string>>(82);
                            __builder4.AddComponentParameter(83, "DataSource", (object)PivotValueColumnList);
                            __builder4.AddComponentParameter(84, "PopupHeight", (object)"300px");
                            __builder4.AddComponentParameter(85, "Value", (object)PivotValueColumn);
                            __builder4.AddAttribute(86, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<global::Syncfusion.Blazor.DropDowns.DropDownListEvents<string, string>>(87);
                                __builder5.AddComponentParameter(88, "OnValueSelect", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<global::Syncfusion.Blazor.DropDowns.SelectEventArgs<string>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Syncfusion.Blazor.DropDowns.SelectEventArgs<string>>(this, OnPivotValueColumnSelected)));
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                            __builder4.AddMarkupContent(89, "<div style=\"grid-row:7;grid-column:1/span 3; align-self: center;\"><b>Aggregation</b></div>                        \r\n                                ");
                            __builder4.OpenElement(90, "div");
                            __builder4.AddAttribute(91, "style", "grid-row:8;grid-column:1/span 3;");
                            // Aggregation drop-down over PivotAggregationList. It has the same
                            // one-way pattern: PivotAggregation is displayed, and selections reach
                            // the class only through OnPivotAggregationSelected.
                            __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfDropDownList<string, string>>(92);
                            __builder4.AddComponentParameter(93, "DataSource", (object)PivotAggregationList);
                            __builder4.AddComponentParameter(94, "PopupHeight", (object)"300px");
                            __builder4.AddComponentParameter(95, "Value", (object)PivotAggregation);
                            __builder4.AddAttribute(96, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<global::Syncfusion.Blazor.DropDowns.DropDownListEvents<string, string>>(97);
                                __builder5.AddComponentParameter(98, "OnValueSelect", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<global::Syncfusion.Blazor.DropDowns.SelectEventArgs<string>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Syncfusion.Blazor.DropDowns.SelectEventArgs<string>>(this, OnPivotAggregationSelected)));
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                        }
                        __builder4.CloseElement();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(99, "\r\n                ");
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Navigations.AccordionItem>(100);
                    __builder3.AddAttribute(101, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(102, "Arrange");
                    }
                    ));
                    __builder3.AddAttribute(103, "ContentTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        // Arrange panel grid. Its first column holds the five mode radio buttons
                        // in rows 2 to 6. Columns 2 to 4 hold a list box and buttons whose
                        // contents depend on ArrangeMode.
                        __builder4.OpenElement(104, "div");
                        __builder4.AddAttribute(105, "class", "ae-grid");
                        __builder4.AddAttribute(106, "style", "grid-template-rows:auto auto auto auto auto auto auto auto auto 1fr; grid-template-columns:auto 1fr auto auto;");
                        __builder4.AddMarkupContent(107, "<div style=\"grid-row:1; grid-column:1;\"><b>Arrange Columns</b></div>\r\n                            ");
                        __builder4.OpenElement(108, "div");
                        __builder4.AddAttribute(109, "style", "grid-row:2; grid-column:1;");
                        // First of five radio buttons that share the Name "rbArrange". The shared
                        // name puts them in one group, so checking one unchecks the others. Each
                        // receives ArrangeMode through Checked and shows as checked when
                        // ArrangeMode equals its own Value. Choosing a button writes that Value,
                        // here "NONE", into ArrangeMode through CheckedChanged.
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Buttons.SfRadioButton<string>>(110);
                        // Every one of the five arrange radio buttons wires the same
                        // OnArrangeChanged handler through onchange, in addition to the
                        // CheckedChanged binding that updates ArrangeMode.
                        __builder4.AddAttribute(111, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnArrangeChanged));
                        __builder4.AddComponentParameter(112, "Value", "NONE");
                        __builder4.AddComponentParameter(113, "Name", "rbArrange");
                        __builder4.AddComponentParameter(114, "Label", "No Change");
                        __builder4.AddComponentParameter(115, "Checked", ArrangeMode);
                        __builder4.AddComponentParameter(116, "CheckedChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ArrangeMode = __value, ArrangeMode)));
                        __builder4.AddComponentParameter(117, "CheckedExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => ArrangeMode));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(118, "\r\n                            ");
                        __builder4.OpenElement(119, "div");
                        __builder4.AddAttribute(120, "style", "grid-row:3; grid-column:1;");
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Buttons.SfRadioButton<string>>(121);
                        __builder4.AddAttribute(122, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnArrangeChanged));
                        // Sets ArrangeMode to "NAME". In this mode the draggable list box and the
                        // reset and delete buttons appear beside the radio group.
                        __builder4.AddComponentParameter(123, "Value", "NAME");
                        __builder4.AddComponentParameter(124, "Name", "rbArrange");
                        __builder4.AddComponentParameter(125, "Label", "By Name");
                        __builder4.AddComponentParameter(126, "Checked", ArrangeMode);
                        __builder4.AddComponentParameter(127, "CheckedChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ArrangeMode = __value, ArrangeMode)));
                        __builder4.AddComponentParameter(128, "CheckedExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => ArrangeMode));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(129, "\r\n                            ");
                        __builder4.OpenElement(130, "div");
                        __builder4.AddAttribute(131, "style", "grid-row:4; grid-column:1;");
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Buttons.SfRadioButton<string>>(132);
                        __builder4.AddAttribute(133, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnArrangeChanged));
                        // Sets ArrangeMode to "POSITION". This mode shows the same draggable list
                        // box and buttons as "NAME"; the two modes differ only in the string
                        // stored in ArrangeMode.
                        __builder4.AddComponentParameter(134, "Value", "POSITION");
                        __builder4.AddComponentParameter(135, "Name", "rbArrange");
                        __builder4.AddComponentParameter(136, "Label", "By Position");
                        __builder4.AddComponentParameter(137, "Checked", ArrangeMode);
                        __builder4.AddComponentParameter(138, "CheckedChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ArrangeMode = __value, ArrangeMode)));
                        __builder4.AddComponentParameter(139, "CheckedExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => ArrangeMode));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(140, "\r\n                            ");
                        __builder4.OpenElement(141, "div");
                        __builder4.AddAttribute(142, "style", "grid-row:5; grid-column:1;");
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Buttons.SfRadioButton<string>>(143);
                        __builder4.AddAttribute(144, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnArrangeChanged));
                        // Sets ArrangeMode to "SORT". This mode swaps in the two sort drop-downs
                        // and a checkbox list box without drag-and-drop.
                        __builder4.AddComponentParameter(145, "Value", "SORT");
                        __builder4.AddComponentParameter(146, "Name", "rbArrange");
                        __builder4.AddComponentParameter(147, "Label", "Sort By Column Name");
                        __builder4.AddComponentParameter(148, "Checked", ArrangeMode);
                        __builder4.AddComponentParameter(149, "CheckedChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ArrangeMode = __value, ArrangeMode)));
                        __builder4.AddComponentParameter(150, "CheckedExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => ArrangeMode));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(151, "\r\n                            ");
                        __builder4.OpenElement(152, "div");
                        __builder4.AddAttribute(153, "style", "grid-row:6; grid-column:1;");
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Buttons.SfRadioButton<string>>(154);
                        __builder4.AddAttribute(155, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnArrangeChanged));
                        // Sets ArrangeMode to "MULTIROW". Neither conditional block below matches
                        // this value, so only the radio buttons are shown for it, just as for
                        // "NONE".
                        __builder4.AddComponentParameter(156, "Value", "MULTIROW");
                        __builder4.AddComponentParameter(157, "Name", "rbArrange");
                        __builder4.AddComponentParameter(158, "Label", "MultiColumn (-1,-2) to MultiRow");
                        __builder4.AddComponentParameter(159, "Checked", ArrangeMode);
                        __builder4.AddComponentParameter(160, "CheckedChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ArrangeMode = __value, ArrangeMode)));
                        __builder4.AddComponentParameter(161, "CheckedExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => ArrangeMode));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        // The comparisons are exact and case-sensitive string matches. For
                        // ArrangeMode "NAME" or "POSITION", this block renders. For "SORT", only
                        // the next block renders. For "NONE", "MULTIROW" or any other value,
                        // neither block renders. Because the two conditions never hold together,
                        // at most one list box bound to ArrangeColumnList exists in a render.
                        if (ArrangeMode == "NAME" || ArrangeMode == "POSITION")
                        {
                            __builder4.AddMarkupContent(162, "<div class=\"ae-text-green\" style=\"grid-row:1; grid-column:2;justify-self:end;\">drag and drop to reorder</div>\r\n                                ");
                            __builder4.OpenElement(163, "button");
                            __builder4.AddAttribute(164, "style", "grid-row:1; grid-column: 3; align-self: center;");
                            __builder4.AddAttribute(165, "class", "ae-button-undo");
                            __builder4.AddAttribute(166, "title", "reset");
                            // The reset button sends the key "AeXq9x" to OnButtonClick. The reset
                            // button in the SORT block sends the same key, so any difference in
                            // what reset does between modes has to come from the handler reading
                            // ArrangeMode.
                            __builder4.AddAttribute(167, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnButtonClick((string)("AeXq9x"))));
                            __builder4.CloseElement();
                            __builder4.AddMarkupContent(168, "\r\n                                ");
                            __builder4.OpenElement(169, "button");
                            __builder4.AddAttribute(170, "style", "grid-row:1; grid-column: 4; align-self: center;");
                            __builder4.AddAttribute(171, "class", "ae-button-delete");
                            __builder4.AddAttribute(172, "title", "delete");
                            // Sends "ButtonArrangeDelete_Click". This delete button exists only in
                            // the NAME and POSITION modes; the SORT block has a reset button but
                            // no delete button.
                            __builder4.AddAttribute(173, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnButtonClick((string)("ButtonArrangeDelete_Click"))));
                            __builder4.CloseElement();
                            __builder4.OpenElement(174, "div");
                            __builder4.AddAttribute(175, "style", "grid-row:2/span 8; grid-column:2/span 3;");
                            // Draggable multi-select list box for the NAME and POSITION modes. It
                            // spans grid rows 2 to 9 beside the radio group and is 300px tall.
                            // Items come from ArrangeColumnList, and the selected items are bound
                            // in both directions to ArrangeColumnsSelected.
                            __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfListBox<string[], string>>(176);
                            __builder4.AddComponentParameter(177, "DataSource", (object)ArrangeColumnList);
                            __builder4.AddComponentParameter(178, "Height", (object)"300px");
                            __builder4.AddComponentParameter(179, "AllowDragAndDrop", (object)true);
                            __builder4.AddComponentParameter(180, "Value", (object)ArrangeColumnsSelected);
                            __builder4.AddComponentParameter(181, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string[]>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ArrangeColumnsSelected = __value, ArrangeColumnsSelected)));
                            __builder4.AddComponentParameter(182, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string[]>>)(() => ArrangeColumnsSelected));
                            __builder4.AddAttribute(183, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<global::Syncfusion.Blazor.DropDowns.ListBoxSelectionSettings>(184);
                                __builder5.AddComponentParameter(185, "Mode", (object)global::Syncfusion.Blazor.DropDowns.SelectionMode.Multiple);
                                __builder5.CloseComponent();
                            }
                            ));
                            // Assigns listArrange. The SORT block assigns the same field from its
                            // own list box. When ArrangeMode moves between the two blocks, the old
                            // list box is removed and the new one's capture stores the new
                            // instance, so listArrange follows whichever list is showing.
                            __builder4.AddComponentReferenceCapture(186, (__value) => {
                                listArrange = (SfListBox<string[], string>)__value;
                            }
                            );
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                        }
                        if (ArrangeMode == "SORT")
                        {
                            // Fixed hint text for SORT mode. It spans columns 2 to 4 of row 1, the
                            // columns used by the drag-and-drop label and buttons in the other
                            // mode.
                            __builder4.AddMarkupContent(187, "<div class=\"ae-text-green\" style=\"grid-row:1; grid-column:2/span 3;\">Sort from first-selected to last-selected column</div>\r\n                                ");
                            __builder4.OpenElement(188, "button");
                            __builder4.AddAttribute(189, "style", "grid-row:1; grid-column: 4; align-self: center;");
                            __builder4.AddAttribute(190, "class", "ae-button-undo");
                            __builder4.AddAttribute(191, "title", "reset");
                            __builder4.AddAttribute(192, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnButtonClick((string)("AeXq9x"))));
                            __builder4.CloseElement();
                            __builder4.OpenElement(193, "div");
                            __builder4.AddAttribute(194, "style", "grid-row:7; grid-column:1;");
                            // First sort drop-down, placed under the radio buttons in row 7.
                            // Unlike the pivot drop-downs, it is two-way bound: ValueChanged
                            // writes ArrangeSortFirst. It also routes the select event to
                            // OnArrangeSortFirstSelected, so a choice both updates the member and
                            // calls the handler.
                            __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfDropDownList<string, string>>(195);
                            __builder4.AddComponentParameter(196, "DataSource", (object)ArrangeSortFirstList);
                            __builder4.AddComponentParameter(197, "PopupHeight", (object)"300px");
                            __builder4.AddComponentParameter(198, "Value", (object)ArrangeSortFirst);
                            __builder4.AddComponentParameter(199, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ArrangeSortFirst = __value, ArrangeSortFirst)));
                            __builder4.AddComponentParameter(200, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string>>)(() => ArrangeSortFirst));
                            __builder4.AddAttribute(201, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<global::Syncfusion.Blazor.DropDowns.DropDownListEvents<string, string>>(202);
                                __builder5.AddComponentParameter(203, "OnValueSelect", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<global::Syncfusion.Blazor.DropDowns.SelectEventArgs<string>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Syncfusion.Blazor.DropDowns.SelectEventArgs<string>>(this, OnArrangeSortFirstSelected)));
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                            __builder4.OpenElement(204, "div");
                            __builder4.AddAttribute(205, "style", "grid-row:8; grid-column:1;");
                            // Second sort drop-down in row 8. It uses the same pattern as the
                            // first: a two-way binding to ArrangeSortSecond from
                            // ArrangeSortSecondList, plus the OnArrangeSortSecondSelected select
                            // handler.
                            __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfDropDownList<string, string>>(206);
                            __builder4.AddComponentParameter(207, "PopupHeight", (object)"300px");
                            __builder4.AddComponentParameter(208, "DataSource", (object)ArrangeSortSecondList);
                            __builder4.AddComponentParameter(209, "Value", (object)ArrangeSortSecond);
                            __builder4.AddComponentParameter(210, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ArrangeSortSecond = __value, ArrangeSortSecond)));
                            __builder4.AddComponentParameter(211, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string>>)(() => ArrangeSortSecond));
                            __builder4.AddAttribute(212, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<global::Syncfusion.Blazor.DropDowns.DropDownListEvents<string, string>>(213);
                                __builder5.AddComponentParameter(214, "OnValueSelect", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<global::Syncfusion.Blazor.DropDowns.SelectEventArgs<string>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Syncfusion.Blazor.DropDowns.SelectEventArgs<string>>(this, OnArrangeSortSecondSelected)));
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                            __builder4.AddMarkupContent(215, "\r\n                                ");
                            __builder4.OpenElement(216, "div");
                            __builder4.AddAttribute(217, "style", "grid-row:2/span 8; grid-column:2/span 3;");
                            // SORT-mode list box. It uses the same ArrangeColumnList items and the
                            // same ArrangeColumnsSelected binding as the draggable list, so a
                            // selection made in one mode is still in the class member when the
                            // other mode's list appears. It has no AllowDragAndDrop, and its
                            // selection settings turn on ShowCheckbox instead of setting Multiple
                            // mode.
                            __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfListBox<string[], string>>(218);
                            __builder4.AddComponentParameter(219, "DataSource", (object)ArrangeColumnList);
                            __builder4.AddComponentParameter(220, "Height", (object)"300px");
                            __builder4.AddComponentParameter(221, "Value", (object)ArrangeColumnsSelected);
                            __builder4.AddComponentParameter(222, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string[]>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ArrangeColumnsSelected = __value, ArrangeColumnsSelected)));
                            __builder4.AddComponentParameter(223, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string[]>>)(() => ArrangeColumnsSelected));
                            __builder4.AddAttribute(224, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<global::Syncfusion.Blazor.DropDowns.ListBoxSelectionSettings>(225);
                                __builder5.AddComponentParameter(226, "ShowCheckbox", (object)true);
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.AddComponentReferenceCapture(226, (__value) => {
                                listArrange = (SfListBox<string[], string>)__value;
                            }
                            );
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                        }
                        __builder4.CloseElement();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(227, "\r\n                ");
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Navigations.AccordionItem>(228);
                    __builder3.AddAttribute(229, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(230, "Filter");
                    }
                    ));
                    __builder3.AddAttribute(231, "ContentTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        // Filter panel: a fieldset for building a rule, then the rule list with
                        // its mode and delete controls.
                        __builder4.OpenElement(232, "div");
                        __builder4.AddAttribute(233, "class", "ae-grid");
                        __builder4.AddAttribute(234, "style", "grid-template-rows:auto; grid-template-columns:1fr;");
                        __builder4.OpenElement(235, "fieldset");
                        __builder4.AddAttribute(236, "style", "grid-row:1;grid-column:1;background-color:whitesmoke;");
                        __builder4.AddMarkupContent(237, "<legend><b>Add Filter</b></legend>\r\n                                ");
                        __builder4.OpenElement(238, "div");
                        __builder4.AddAttribute(239, "class", "ae-grid");
                        __builder4.AddAttribute(240, "style", "grid-template-columns:1fr;");
                        __builder4.OpenElement(241, "div");
                        __builder4.AddAttribute(242, "class", "ae-grid0");
                        __builder4.AddAttribute(243, "style", "grid-row:1;grid-template-columns:auto auto 1fr;");
                        __builder4.AddMarkupContent(244, "<div style=\"grid-column:1;align-self:center;\">Column</div>\r\n                                        ");
                        __builder4.OpenElement(245, "div");
                        __builder4.AddAttribute(246, "style", "grid-column:2;align-self:center;");
                        // Filter By Name checkbox. Like the pivot checkbox, it binds FilterByName
                        // both ways and also wires OnFilterByNameChanged through onchange.
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Buttons.SfCheckBox<bool>>(247);
                        __builder4.AddAttribute(248, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnFilterByNameChanged));
                        __builder4.AddComponentParameter(249, "Label", "By Name");
                        __builder4.AddComponentParameter(250, "Checked", FilterByName);
                        __builder4.AddComponentParameter(251, "CheckedChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => FilterByName = __value, FilterByName)));
                        __builder4.AddComponentParameter(252, "CheckedExpression", (System.Linq.Expressions.Expression<System.Func<bool>>)(() => FilterByName));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(253, "\r\n                                        ");
                        __builder4.OpenElement(254, "div");
                        __builder4.AddAttribute(255, "style", "grid-column:3;align-self:center;");
                        // Filter column drop-down, two-way bound to FilterColumn, with
                        // OnFilterColumnSelected also called on selection.
                        __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfDropDownList<string, string>>(256);
                        __builder4.AddComponentParameter(257, "DataSource", (object)FilterColumnList);
                        __builder4.AddComponentParameter(258, "PopupHeight", (object)"300px");
                        __builder4.AddComponentParameter(259, "Value", (object)FilterColumn);
                        __builder4.AddComponentParameter(260, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => FilterColumn = __value, FilterColumn)));
                        __builder4.AddComponentParameter(261, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string>>)(() => FilterColumn));
                        __builder4.AddAttribute(262, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<global::Syncfusion.Blazor.DropDowns.DropDownListEvents<string, string>>(263);
                            __builder5.AddComponentParameter(264, "OnValueSelect", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<global::Syncfusion.Blazor.DropDowns.SelectEventArgs<string>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Syncfusion.Blazor.DropDowns.SelectEventArgs<string>>(this, OnFilterColumnSelected)));
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(265, "\r\n                                    ");
                        __builder4.OpenElement(266, "div");
                        __builder4.AddAttribute(267, "class", "ae-grid0");
                        __builder4.AddAttribute(268, "style", "grid-row:2;grid-template-columns:auto 1fr;");
                        __builder4.AddMarkupContent(269, "<div style=\"grid-column:1;align-self:center;\">Criteria</div>\r\n                                        ");
                        __builder4.OpenElement(270, "div");
                        __builder4.AddAttribute(271, "style", "grid-column:2;align-self:center;");
                        // Criteria drop-down over FilterCriteriaList. It has only the two-way
                        // binding to FilterCriteria and no event handler, so choosing a criterion
                        // changes the member without calling any class method.
                        __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfDropDownList<string, string>>(272);
                        __builder4.AddComponentParameter(273, "DataSource", (object)FilterCriteriaList);
                        __builder4.AddComponentParameter(274, "PopupHeight", (object)"300px");
                        __builder4.AddComponentParameter(275, "Value", (object)FilterCriteria);
                        __builder4.AddComponentParameter(276, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => FilterCriteria = __value, FilterCriteria)));
                        __builder4.AddComponentParameter(277, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string>>)(() => FilterCriteria));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(278, "\r\n                                    ");
                        __builder4.OpenElement(279, "div");
                        __builder4.AddAttribute(280, "class", "ae-grid0");
                        __builder4.AddAttribute(281, "style", "grid-row:3;grid-template-columns:auto 1fr auto;");
                        __builder4.AddMarkupContent(282, "<div style=\"grid-column:1;align-self:center;\">Value</div>\r\n                                        ");
                        __builder4.OpenElement(283, "div");
                        __builder4.AddAttribute(284, "style", "grid-column:2;");
                        // Free-text filter value bound both ways to FilterValue. Whatever text is
                        // typed is stored as it stands, with no checking in this method.
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Inputs.SfTextBox>(285);
                        __builder4.AddComponentParameter(286, "Value", (object)FilterValue);
                        __builder4.AddComponentParameter(287, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => FilterValue = __value, FilterValue)));
                        __builder4.AddComponentParameter(288, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string>>)(() => FilterValue));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(289, "\r\n                                        ");
                        __builder4.OpenElement(290, "button");
                        __builder4.AddAttribute(291, "class", "btn btn-secondary ae-green");
                        __builder4.AddAttribute(292, "style", "grid-column:3;");
                        // The Add button sends "ButtonFilterAdd_Click". FilterColumn,
                        // FilterCriteria and FilterValue, as bound above, are the values this
                        // fieldset collects before the key is sent.
                        __builder4.AddAttribute(293, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnButtonClick((string)("ButtonFilterAdd_Click"))));
                        __builder4.AddMarkupContent(294, "\r\n                                            Add\r\n                                        ");
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(295, "\r\n\r\n                            ");
                        __builder4.OpenElement(296, "div");
                        __builder4.AddAttribute(297, "class", "ae-grid0");
                        __builder4.AddAttribute(298, "style", "grid-row:3; grid-column:1;grid-template-columns:auto auto 1fr auto auto;");
                        __builder4.AddMarkupContent(299, "<div style=\"grid-column:1; align-self: center;\"><b>Filter Rules</b></div>\r\n                                ");
                        __builder4.OpenElement(300, "div");
                        __builder4.AddAttribute(301, "style", "grid-column:2;");
                        // Keep and Remove radio buttons for FilterMode, grouped under the Name
                        // "rbFilter". That group is separate from "rbArrange", so choosing a
                        // filter mode does not uncheck an arrange mode. Both buttons also wire
                        // OnFilterModeChanged.
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Buttons.SfRadioButton<string>>(302);
                        __builder4.AddAttribute(303, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnFilterModeChanged));
                        __builder4.AddComponentParameter(304, "Value", "KEEP");
                        __builder4.AddComponentParameter(305, "Name", "rbFilter");
                        __builder4.AddComponentParameter(306, "Label", "Keep matches");
                        __builder4.AddComponentParameter(307, "Checked", FilterMode);
                        __builder4.AddComponentParameter(308, "CheckedChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => FilterMode = __value, FilterMode)));
                        __builder4.AddComponentParameter(309, "CheckedExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => FilterMode));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(310, "\r\n                                ");
                        __builder4.OpenElement(311, "div");
                        __builder4.AddAttribute(312, "style", "grid-column:3;");
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Buttons.SfRadioButton<string>>(313);
                        __builder4.AddAttribute(314, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnFilterModeChanged));
                        __builder4.AddComponentParameter(315, "Value", "REMOVE");
                        __builder4.AddComponentParameter(316, "Name", "rbFilter");
                        __builder4.AddComponentParameter(317, "Label", "Remove matches");
                        __builder4.AddComponentParameter(318, "Checked", FilterMode);
                        __builder4.AddComponentParameter(319, "CheckedChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => FilterMode = __value, FilterMode)));
                        __builder4.AddComponentParameter(320, "CheckedExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => FilterMode));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(321, "\r\n                                ");
                        __builder4.AddMarkupContent(322, "<div style=\"grid-column:4;justify-self:end; color:forestgreen;\">drag and drop to reorder</div>\r\n                                ");
                        __builder4.OpenElement(323, "button");
                        __builder4.AddAttribute(324, "style", "grid-column:5; justify-self:end; align-self: center;");
                        __builder4.AddAttribute(325, "class", "ae-button-delete");
                        __builder4.AddAttribute(326, "title", "delete");
                        // Sends "ButtonFilterDelete_Click". It sits in the rule-list header row,
                        // next to the drag-and-drop hint.
                        __builder4.AddAttribute(327, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnButtonClick((string)("ButtonFilterDelete_Click"))));
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(328, "\r\n\r\n                            ");
                        __builder4.OpenElement(329, "div");
                        __builder4.AddAttribute(330, "style", "grid-row:4;");
                        // Rule list, 150px tall, with multiple selection and drag-and-drop. It
                        // shows FilterRuleList and binds the selected rules to
                        // FilterRulesSelected.
                        __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfListBox<string[], string>>(331);
                        __builder4.AddComponentParameter(332, "DataSource", (object)FilterRuleList);
                        __builder4.AddComponentParameter(333, "Height", (object)"150px");
                        __builder4.AddComponentParameter(334, "AllowDragAndDrop", (object)true);
                        __builder4.AddComponentParameter(335, "Value", (object)FilterRulesSelected);
                        __builder4.AddComponentParameter(336, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string[]>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => FilterRulesSelected = __value, FilterRulesSelected)));
                        __builder4.AddComponentParameter(337, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string[]>>)(() => FilterRulesSelected));
                        __builder4.AddAttribute(338, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            // ListBoxEvents routes the list box's value-change event to
                            // OnFilterRulesChanged. That handler runs alongside the ValueChanged
                            // binding that already writes FilterRulesSelected.
                            __builder5.OpenComponent<global::Syncfusion.Blazor.DropDowns.ListBoxEvents<string[], string>>(339);
                            __builder5.AddComponentParameter(340, "ValueChange", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<global::Syncfusion.Blazor.DropDowns.ListBoxChangeEventArgs<string[], string>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Syncfusion.Blazor.DropDowns.ListBoxChangeEventArgs<string[], string>>(this, OnFilterRulesChanged)));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(341, "\r\n                                    ");
                            __builder5.OpenComponent<global::Syncfusion.Blazor.DropDowns.ListBoxSelectionSettings>(342);
                            __builder5.AddComponentParameter(343, "Mode", (object)global::Syncfusion.Blazor.DropDowns.SelectionMode.Multiple);
                            __builder5.CloseComponent();
                        }
                        ));
                        // Assigns listFilter when this panel's list box is created. Unlike the
                        // pivot and arrange list captures, this one is not behind a condition.
                        __builder4.AddComponentReferenceCapture(344, (__value) => {
                            listFilter = (SfListBox<string[], string>)__value;
                        }
                        );
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(345, "\r\n                ");
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Navigations.AccordionItem>(346);
                    __builder3.AddAttribute(347, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(348, "Sort / Count");
                    }
                    ));
                    __builder3.AddAttribute(349, "ContentTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        // Sort / Count panel: an Add Sort fieldset, the sorting rule list, and a
                        // Count fieldset for the row limit.
                        __builder4.OpenElement(350, "div");
                        __builder4.AddAttribute(351, "class", "ae-grid");
                        __builder4.AddAttribute(352, "style", "grid-template-rows:auto auto auto; grid-template-columns:1fr;");
                        __builder4.OpenElement(353, "fieldset");
                        __builder4.AddAttribute(354, "style", "grid-row:1;grid-column:1;background-color:whitesmoke;");
                        __builder4.AddMarkupContent(355, "<legend><b>Add Sort</b></legend>\r\n                                ");
                        __builder4.OpenElement(356, "div");
                        __builder4.AddAttribute(357, "class", "ae-grid");
                        __builder4.AddAttribute(358, "style", "grid-template-columns:1fr;");
                        __builder4.OpenElement(359, "div");
                        __builder4.AddAttribute(360, "class", "ae-grid0");
                        __builder4.AddAttribute(361, "style", "grid-row:1;grid-template-columns:auto auto 1fr;");
                        __builder4.AddMarkupContent(362, "<div style=\"grid-column:1; align-self: center;\">Column</div>\r\n                                        ");
                        __builder4.OpenElement(363, "div");
                        __builder4.AddAttribute(364, "style", "grid-column:2;align-self: center;");
                        // Sort By Name checkbox. It binds SortByName both ways and also wires
                        // OnSortByNameChanged.
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Buttons.SfCheckBox<bool>>(365);
                        __builder4.AddAttribute(366, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnSortByNameChanged));
                        __builder4.AddComponentParameter(367, "Label", "By Name");
                        __builder4.AddComponentParameter(368, "Checked", SortByName);
                        __builder4.AddComponentParameter(369, "CheckedChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => SortByName = __value, SortByName)));
                        __builder4.AddComponentParameter(370, "CheckedExpression", (System.Linq.Expressions.Expression<System.Func<bool>>)(() => SortByName));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(371, "\r\n                                        ");
                        __builder4.OpenElement(372, "div");
                        __builder4.AddAttribute(373, "style", "grid-column:3; align-self: center;");
                        // Sort column drop-down, two-way bound to SortColumn. It has no select
                        // handler, so the choice waits in SortColumn until the Ascending or
                        // Descending button is pressed.
                        __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfDropDownList<string, string>>(374);
                        __builder4.AddComponentParameter(375, "DataSource", (object)SortColumnList);
                        __builder4.AddComponentParameter(376, "PopupHeight", (object)"300px");
                        __builder4.AddComponentParameter(377, "Value", (object)SortColumn);
                        __builder4.AddComponentParameter(378, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => SortColumn = __value, SortColumn)));
                        __builder4.AddComponentParameter(379, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string>>)(() => SortColumn));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(380, "\r\n                                    ");
                        __builder4.OpenElement(381, "div");
                        __builder4.AddAttribute(382, "class", "ae-grid0");
                        __builder4.AddAttribute(383, "style", "grid-row:2;margin-top:10px;grid-template-columns:1fr auto auto;");
                        __builder4.OpenElement(384, "button");
                        __builder4.AddAttribute(385, "style", "grid-column:2;");
                        __builder4.AddAttribute(386, "class", "btn btn-secondary ae-green");
                        // Ascending sends "ButtonSortAscending_Click", and the Descending button
                        // sends "ButtonSortDescending_Click". The two keys are the only thing that
                        // tells the handler which direction was chosen, since both buttons share
                        // the same SortColumn.
                        __builder4.AddAttribute(387, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnButtonClick((string)("ButtonSortAscending_Click"))));
                        __builder4.AddContent(388, "Ascending");
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(389, "\r\n                                        ");
                        __builder4.OpenElement(390, "button");
                        __builder4.AddAttribute(391, "style", "grid-column:3;");
                        __builder4.AddAttribute(392, "class", "btn btn-secondary ae-green");
                        __builder4.AddAttribute(393, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnButtonClick((string)("ButtonSortDescending_Click"))));
                        __builder4.AddContent(394, "Descending");
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(395, "\r\n\r\n                            ");
                        __builder4.OpenElement(396, "div");
                        __builder4.AddAttribute(397, "class", "ae-grid0");
                        __builder4.AddAttribute(398, "style", "grid-row:2;grid-template-columns:1fr auto auto;");
                        __builder4.AddMarkupContent(399, "<div style=\"align-self: center;\"><b>Sorting Rules</b></div>\r\n                                ");
                        __builder4.AddMarkupContent(400, "<div style=\"grid-column:2;justify-self:end; color:forestgreen;\">drag and drop to reorder</div>\r\n                                ");
                        __builder4.OpenElement(401, "button");
                        __builder4.AddAttribute(402, "style", "grid-column:3;align-self:center;");
                        __builder4.AddAttribute(403, "class", "ae-button-delete");
                        __builder4.AddAttribute(404, "title", "delete");
                        // Sends "ButtonSortDelete_Click" for the sorting rule list.
                        __builder4.AddAttribute(405, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnButtonClick((string)("ButtonSortDelete_Click"))));
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(406, "\r\n\r\n                            ");
                        __builder4.OpenElement(407, "div");
                        __builder4.AddAttribute(408, "style", "grid-row:3; grid-column:1");
                        // Sorting rule list, with the same setup as the filter rule list: 150px
                        // tall, draggable, multi-select. It binds SortRulesSelected and routes
                        // value changes to OnSortRulesChanged.
                        __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfListBox<string[], string>>(409);
                        __builder4.AddComponentParameter(410, "DataSource", (object)SortRuleList);
                        __builder4.AddComponentParameter(411, "Height", (object)"150px");
                        __builder4.AddComponentParameter(412, "AllowDragAndDrop", (object)true);
                        __builder4.AddComponentParameter(413, "Value", (object)SortRulesSelected);
                        __builder4.AddComponentParameter(414, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string[]>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => SortRulesSelected = __value, SortRulesSelected)));
                        __builder4.AddComponentParameter(415, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string[]>>)(() => SortRulesSelected));
                        __builder4.AddAttribute(416, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<global::Syncfusion.Blazor.DropDowns.ListBoxEvents<string[], string>>(417);
                            __builder5.AddComponentParameter(418, "ValueChange", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<global::Syncfusion.Blazor.DropDowns.ListBoxChangeEventArgs<string[], string>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Syncfusion.Blazor.DropDowns.ListBoxChangeEventArgs<string[], string>>(this, OnSortRulesChanged)));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(419, "\r\n                                    ");
                            __builder5.OpenComponent<global::Syncfusion.Blazor.DropDowns.ListBoxSelectionSettings>(420);
                            __builder5.AddComponentParameter(421, "Mode", (object)global::Syncfusion.Blazor.DropDowns.SelectionMode.Multiple);
                            __builder5.CloseComponent();
                        }
                        ));
                        // Assigns listSort whenever this panel's list box is created.
                        __builder4.AddComponentReferenceCapture(422, (__value) => {
                            listSort = (SfListBox<string[], string>)__value;
                        }
                        );
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(423, "\r\n\r\n                            ");
                        __builder4.OpenElement(424, "fieldset");
                        __builder4.AddAttribute(425, "style", "grid-row:4;grid-column:1;background-color:whitesmoke;");
                        __builder4.AddMarkupContent(426, "<legend><b>Count</b></legend>\r\n                                ");
                        __builder4.OpenElement(427, "div");
                        __builder4.AddAttribute(428, "class", "ae-grid");
                        __builder4.AddAttribute(429, "style", "grid-template-columns:auto 1fr auto;");
                        __builder4.AddMarkupContent(430, "<div style=\"grid-row:1; grid-column:1; align-self: center;\">Maximum Number of Rows</div>\r\n                                    ");
                        __builder4.OpenElement(431, "div");
                        __builder4.AddAttribute(432, "style", "grid-row:1; grid-column:2;");
                        // MaxRows is a string bound to a text box, so any text, including
                        // non-numeric text, is stored as typed. The note beside it says 0 means no
                        // limit; turning the string into a count happens outside this method.
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Inputs.SfTextBox>(433);
                        __builder4.AddComponentParameter(434, "Value", (object)MaxRows);
                        __builder4.AddComponentParameter(435, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => MaxRows = __value, MaxRows)));
                        __builder4.AddComponentParameter(436, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string>>)(() => MaxRows));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(437, "\r\n                                    ");
                        __builder4.AddMarkupContent(438, "<div style=\"grid-row:1; grid-column:3; align-self: center;\" class=\"ae-green-text\">\r\n                                        0 for no limit\r\n                                    </div>");
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(439, "\r\n                ");
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Navigations.AccordionItem>(440);
                    // Expanded makes Write to Text File the panel that is open at first. Because
                    // ExpandMode is Single, opening any other panel closes it.
                    __builder3.AddComponentParameter(441, "Expanded", (object)true);
                    __builder3.AddAttribute(442, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(443, "Write to Text File");
                    }
                    ));
                    __builder3.AddAttribute(444, "ContentTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenElement(445, "div");
                        __builder4.AddAttribute(446, "class", "ae-grid");
                        __builder4.AddAttribute(447, "style", "grid-template-rows:auto; grid-template-columns:1fr;");
                        __builder4.OpenElement(448, "div");
                        __builder4.AddAttribute(449, "class", "ae-grid0");
                        __builder4.AddAttribute(450, "style", "grid-row:1; grid-template-columns:auto 1fr auto;");
                        __builder4.AddMarkupContent(451, "<div style=\"grid-column:1;align-self:center;\"><b>Folder</b></div>\r\n                                ");
                        __builder4.OpenElement(452, "div");
                        __builder4.AddAttribute(453, "style", "grid-column:2;align-self:center;");
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Inputs.SfTextBox>(454);
                        // OutputFolder is typed directly or set through the Browse button, which
                        // sends "WriteToFileBrowse".
                        __builder4.AddComponentParameter(455, "Value", (object)OutputFolder);
                        __builder4.AddComponentParameter(456, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => OutputFolder = __value, OutputFolder)));
                        __builder4.AddComponentParameter(457, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string>>)(() => OutputFolder));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(458, "\r\n                                ");
                        __builder4.OpenElement(459, "button");
                        __builder4.AddAttribute(460, "class", "btn btn-secondary");
                        __builder4.AddAttribute(461, "style", "grid-column:3;align-self:center;");
                        __builder4.AddAttribute(462, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnButtonClick((string)("WriteToFileBrowse"))));
                        __builder4.AddMarkupContent(463, "\r\n                                    Browse...\r\n                                ");
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(464, "\r\n                            ");
                        __builder4.OpenElement(465, "div");
                        __builder4.AddAttribute(466, "class", "ae-grid0");
                        __builder4.AddAttribute(467, "style", "grid-row:2;grid-template-columns: auto 1fr auto;");
                        __builder4.AddMarkupContent(468, "<div style=\"grid-column:1;align-self:center;\"><b>Format for Dates in Data</b></div>\r\n                                ");
                        __builder4.OpenElement(469, "div");
                        __builder4.AddAttribute(470, "style", "grid-column:2;align-self:center;");
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Inputs.SfTextBox>(471);
                        // DateFormat is bound both ways. The See Codes button next to it sends
                        // "WriteToFileDateCodes".
                        __builder4.AddComponentParameter(472, "Value", (object)DateFormat);
                        __builder4.AddComponentParameter(473, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => DateFormat = __value, DateFormat)));
                        __builder4.AddComponentParameter(474, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string>>)(() => DateFormat));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(475, "\r\n                                ");
                        __builder4.OpenElement(476, "button");
                        __builder4.AddAttribute(477, "class", "btn btn-secondary");
                        __builder4.AddAttribute(478, "style", "grid-column:3;align-self:center;");
                        __builder4.AddAttribute(479, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnButtonClick((string)("WriteToFileDateCodes"))));
                        __builder4.AddMarkupContent(480, "\r\n                                    See Codes\r\n                                ");
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(481, "\r\n                            ");
                        __builder4.OpenElement(482, "div");
                        __builder4.AddAttribute(483, "class", "ae-grid0");
                        __builder4.AddAttribute(484, "style", "grid-row:3; grid-template-columns:1fr 1fr auto;");
                        __builder4.AddMarkupContent(485, "<div style=\"grid-column:1;align-self:center;background-color:#C0FFC0;\"><b>Base File Name</b></div>\r\n                                ");
                        __builder4.AddMarkupContent(486, "<div style=\"grid-column:2;align-self:center;background-color:#C0FFC0;\"><b>Optional Timestamp</b></div>\r\n                                ");
                        __builder4.AddMarkupContent(487, "<div style=\"grid-column:3;align-self:center;background-color:#C0FFC0;\"><b>File Type</b></div>\r\n\r\n                                ");
                        __builder4.OpenElement(488, "div");
                        __builder4.AddAttribute(489, "style", "grid-row:2;grid-column:1;align-self:center;border:1px solid #C0FFC0;");
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Inputs.SfTextBox>(490);
                        // The base name, timestamp format and file type sit side by side in one
                        // row under green headings. They are bound to BaseFileName,
                        // TimestampFormat and FileType.
                        __builder4.AddComponentParameter(491, "Value", (object)BaseFileName);
                        __builder4.AddComponentParameter(492, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => BaseFileName = __value, BaseFileName)));
                        __builder4.AddComponentParameter(493, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string>>)(() => BaseFileName));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(494, "\r\n                                ");
                        __builder4.OpenElement(495, "div");
                        __builder4.AddAttribute(496, "style", "grid-row:2;grid-column:2;align-self:center;");
                        __builder4.OpenComponent<global::Syncfusion.Blazor.Inputs.SfTextBox>(497);
                        __builder4.AddComponentParameter(498, "Value", (object)TimestampFormat);
                        __builder4.AddComponentParameter(499, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => TimestampFormat = __value, TimestampFormat)));
                        __builder4.AddComponentParameter(500, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string>>)(() => TimestampFormat));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(501, "\r\n                                ");
                        __builder4.OpenElement(502, "div");
                        __builder4.AddAttribute(503, "style", "grid-row:2;grid-column:3;align-self:center;");
                        __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfDropDownList<string, string>>(504);
                        // File type drop-down over FileTypeList, fixed at 125px wide with a 150px
                        // popup. It is two-way bound to FileType and has no select handler.
                        __builder4.AddComponentParameter(505, "DataSource", (object)FileTypeList);
                        __builder4.AddComponentParameter(506, "PopupHeight", (object)"150px");
                        __builder4.AddComponentParameter(507, "Width", (object)"125px");
                        __builder4.AddComponentParameter(508, "Value", (object)FileType);
                        __builder4.AddComponentParameter(509, "ValueChanged", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => FileType = __value, FileType)));
                        __builder4.AddComponentParameter(510, "ValueExpression", (object)(System.Linq.Expressions.Expression<System.Func<string>>)(() => FileType));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(511, "\r\n                            ");
                        __builder4.OpenElement(512, "div");
                        __builder4.AddAttribute(513, "style", "grid-row:4;color:forestgreen;");
                        __builder4.AddContent(514, "Example file name: ");
                        // ExampleFileName is read anew on each render. Because every edit to the
                        // bound file-name inputs triggers a render, the example changes as soon as
                        // an edit is stored.
                        __builder4.AddContent(515, ExampleFileName);
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            // Closes the content area opened before the spinner check. The footer that follows is
            // a sibling of that area, not a child.
            __builder.CloseElement();
            __builder.AddMarkupContent(516, "\r\n\r\n    ");
            // Footer row. Help, OK and Cancel each send their own key string to OnButtonClick.
            __builder.OpenElement(517, "div");
            __builder.AddAttribute(518, "class", "aewiz-footer");
            __builder.OpenElement(519, "button");
            __builder.AddAttribute(520, "class", "btn btn-secondary");
            __builder.AddAttribute(521, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnButtonClick((string)("Help"))));
            __builder.AddContent(522, "Help");
            __builder.CloseElement();
            // The empty div and the "* required" note are fixed markup and are tied to no member.
            __builder.AddMarkupContent(523, "\r\n        <div style></div>\r\n        ");
            __builder.AddMarkupContent(524, "<div style>* required</div>\r\n        ");
            __builder.OpenElement(525, "button");
            __builder.AddAttribute(526, "class", "btn btn-success");
            // OK sends the key "OK", and Cancel below it sends "Cancel". Both go through the same
            // OnButtonClick handler as every other button in the dialog.
            __builder.AddAttribute(527, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnButtonClick((string)("OK"))));
            __builder.AddContent(528, "OK");
            __builder.CloseElement();
            __builder.AddMarkupContent(529, "\r\n        ");
            __builder.OpenElement(530, "button");
            __builder.AddAttribute(531, "class", "btn btn-secondary");
            __builder.AddAttribute(532, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnButtonClick((string)("Cancel"))));
            __builder.AddContent(533, "Cancel");
            __builder.CloseElement();
            __builder.CloseElement();
            // Closes the container opened at the top of the method. Together with the footer close
            // just before it, this balances the element stack.
            __builder.CloseElement();
        }
    }
}
