/*
 * Builds the whole SearchAnalytics form with explicit RenderTreeBuilder calls instead of Razor
 * markup. The form has a header with status text, an accordion of option panels in the middle, and
 * a footer with Help, a notes box and OK/Cancel. BuildRenderTree shows either a single login panel
 * or eight query panels depending on isLoggingIn, and each panel method lays out CSS grid cells
 * holding Syncfusion inputs. Inputs are bound two-way by passing the current value, a setter
 * wrapped in an EventCallback and a value expression. The Open* helpers leave elements open for
 * the caller to close, while the Add* helpers wrap each component in its own region.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using System.Linq.Expressions;

namespace PririTia.alleLix
{
    public partial class SearchAnalytics : ComponentBase
    {
        /// <summary>
        /// Renders the outer container with three children: header, content and footer. Blazor's
        /// diff matches frames by sequence number, so each call site keeps a fixed literal number.
        /// The gaps between numbers leave room for the extra slots the helpers use. The container
        /// div opened at sequence 0 stays open until the last CloseElement of this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // OpenGrid reserves sequence 0 for the div, 1 for the class and 2 for an optional
            // style. The style is null here, so slot 2 stays empty and the header starts at 3.
            OpenGrid(builder, 0, "aewiz-container", null);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "aewiz-header");
            // The title is fixed markup, so it is emitted as one markup frame rather than as
            // separate element frames.
            builder.AddMarkupContent(5, "<div style=\"align-self:center;\"><b>Google Search Analytics</b></div>");
            // OpenCell takes 6 for the div and 7 for its style, so the status text goes at 8.
            // StatusStyle is appended after the fixed alignment rule, so it must be a list of CSS
            // declarations.
            OpenCell(builder, 6, "align-self:center; " + StatusStyle);
            builder.AddContent(8, StatusText);
            // Closes the status cell first, then the header div, in the reverse of the order they
            // were opened.
            builder.CloseElement();
            builder.CloseElement();

            // Content area: 9 for the div, 10 for the class and 11 for the padding style, which
            // leaves 12 free for the spinner.
            OpenGrid(builder, 9, "aewiz-content", "padding:10px;");
            // The spinner is added before the accordion, not instead of it. The panels stay
            // rendered and keep their state while IsBusy is true.
            if (IsBusy)
            {
                builder.AddMarkupContent(12, "<div class=\"spinner-border text-primary\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>");
            }
            // Single expand mode lets only one panel be open at a time, so opening one collapses
            // the others.
            builder.OpenComponent<SfAccordion>(13);
            builder.AddComponentParameter(14, "ExpandMode", ExpandMode.Single);
            // ChildContent is a separate RenderFragment rendered by the accordion with its own
            // builder, so 16 and 17 form their own frame list. AccordionItems in turn gets
            // RenderAccordionItems as its content.
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(accordion =>
            {
                accordion.OpenComponent<AccordionItems>(16);
                accordion.AddAttribute(17, "ChildContent", (RenderFragment)RenderAccordionItems);
                accordion.CloseComponent();
            }));
            builder.CloseComponent();
            // Closes the content grid opened at sequence 9.
            builder.CloseElement();

            // Footer numbering starts at 1222 so that the numbers in this method keep rising in
            // source order.
            builder.OpenElement(1222, "div");
            builder.AddAttribute(1223, "class", "aewiz-footer");
            // Help is rendered in every state, including login, and sends the "Help" action code
            // to HandleAction.
            AddButton(builder, 1224, "btn btn-secondary", null, () => HandleAction("Help"), "Help");
            // AddTextBox wraps its frames in a region, so only sequence 1229 is used at this
            // level. Typing writes straight into Notes through the setter lambda.
            AddTextBox(builder, 1229, Notes, value => Notes = value, () => Notes, placeholder: "notes");
            // This note refers to the asterisks in accordion headers such as "Accounts *" and
            // "Metrics *".
            builder.AddMarkupContent(1235, "<div style>* required</div>");
            // OK and Cancel are hidden while isLoggingIn is true. The login panel has its own OK
            // and Cancel Login buttons, which go through OnDialogButtonClick instead.
            if (!isLoggingIn)
            {
                AddButton(builder, 1236, "btn btn-success", null, () => HandleAction("OK"), "OK");
                AddButton(builder, 1241, "btn btn-secondary", null, () => HandleAction("Cancel"), "Cancel");
            }
            builder.CloseElement();

            // Closes the outer container opened at sequence 0. Each open div above has been closed
            // by now.
            builder.CloseElement();
        }

        /// <summary>
        /// Fills AccordionItems with either one expanded login item or eight query items.
        /// AddAccordionItem opens a region at each given number, so the numbers only need to differ
        /// from each other. Because the login item (18) and the Accounts item (69) have different
        /// numbers, a change in isLoggingIn makes Blazor replace the item rather than update it in
        /// place.
        /// </summary>
        private void RenderAccordionItems(RenderTreeBuilder builder)
        {
            if (isLoggingIn)
            {
                // The login item is the only item in this state and is opened at once.
                AddAccordionItem(builder, 18, "Google Account Login", RenderAccountLogin, true);
            }
            else
            {
                // Accounts is the only query panel expanded on first render. The other seven use
                // AddAccordionItem's default expanded value of false.
                AddAccordionItem(builder, 69, "Accounts *", RenderAccounts, true);
                AddAccordionItem(builder, 153, "Fields *", RenderFields);
                AddAccordionItem(builder, 297, "Dates *", RenderDates);
                AddAccordionItem(builder, 523, "Date Comparison", RenderDateComparison);
                AddAccordionItem(builder, 679, "Filters", RenderFilters);
                AddAccordionItem(builder, 803, "Filter Comparison", RenderFilterComparison);
                AddAccordionItem(builder, 987, "Sort / Count", RenderSortCount);
                AddAccordionItem(builder, 1074, "Options", RenderOptions);
            }
        }

        /// <summary>
        /// Login panel: a five-row grid with an instruction, a fieldset showing the login URL, a
        /// fieldset for the reference name, and a Cancel Login button in row 4. Background colours
        /// and Enabled flags come from loginUrlBackground, loginUrlEnabled, referenceNameBackground
        /// and referenceNameEnabled. Changing those fields and re-rendering is therefore the only
        /// way the look of each step changes here.
        /// </summary>
        private void RenderAccountLogin(RenderTreeBuilder builder)
        {
            OpenGrid(builder, 23, "ae-grid0", "grid-template-rows:auto auto auto auto 1fr;");
            builder.AddMarkupContent(26, "<div style=\"grid-row:1;\">A browser window should open automatically for you to log in. After login, you can change the reference name.</div>");

            // With a legend, OpenFieldset uses 27 (fieldset), 28 (style) and 29 (legend markup),
            // so the inner grid starts at 30. The background colour is added to the end of the
            // style string.
            OpenFieldset(builder, 27, "grid-row:2;grid-column:1;background-color:" + loginUrlBackground, "<legend>1. Opening a Browser Window</legend>");
            OpenGrid(builder, 30, "ae-grid", "grid-template-rows:auto auto;");
            builder.AddMarkupContent(33, "<div style=\"grid-row:1;\">WAITING for you to login. If a browser window does not appear, open one to this URL:</div>");
            OpenCell(builder, 34, "grid-row:2;");
            // loginUrlEnabled is a plain bool, so enabled.HasValue is true inside AddTextBox and
            // the Enabled parameter is set on every render of this box.
            AddTextBox(builder, 36, loginUrl, value => loginUrl = value, () => loginUrl, enabled: loginUrlEnabled);
            builder.CloseElement();
            builder.CloseElement();
            // These three closes end the URL cell, the inner grid and the first fieldset, in that
            // order.
            builder.CloseElement();

            // Same layout as the first fieldset: 42 to 44 for the fieldset and legend, then the
            // inner grid at 45.
            OpenFieldset(builder, 42, "grid-row:3;grid-column:1;background-color:" + referenceNameBackground, "<legend>2. Assigning a Reference Name</legend>");
            OpenGrid(builder, 45, "ae-grid", "grid-template-columns:auto 1fr; grid-template-rows:auto auto;");
            builder.AddMarkupContent(48, "<div style=\"grid-row:1;grid-column:1 / span 2;\">For privacy reasons, you can change the way you refer to this account by assigning a 'reference name'. The reference name will be visible in query wizards and saved queries in the workbook. You can use a descriptive name such as 'Acme Company'.</div>");
            builder.AddMarkupContent(49, "<div style=\"grid-row:2;grid-column:1;\">Reference name:</div>");
            OpenCell(builder, 50, "grid-row:2;grid-column:2;");
            // The reference-name box is bound two-way to referenceName, and referenceNameEnabled
            // controls whether it can be edited.
            AddTextBox(builder, 52, referenceName, value => referenceName = value, () => referenceName, enabled: referenceNameEnabled);
            builder.CloseElement();
            // Confirms the reference name by sending "AccountLogin_LoginOK" to
            // OnDialogButtonClick, not through HandleAction like the footer buttons.
            AddButton(builder, 58, "btn btn-secondary ae-green", "grid-column:3; grid-row:2;", () => OnDialogButtonClick("AccountLogin_LoginOK"), "OK");
            builder.CloseElement();
            builder.CloseElement();

            // Placed in row 4 of the outer login grid, after both fieldsets. It sends
            // "AccountLogin_LoginCancel" to OnDialogButtonClick.
            AddButton(builder, 64, "btn btn-secondary ae-red", "grid-row:4;grid-column:1;justify-self:start;", () => OnDialogButtonClick("AccountLogin_LoginCancel"), "Cancel Login");
            builder.CloseElement();
        }

        /// <summary>
        /// Accounts panel: picks a login account from a filterable list or a typed account value,
        /// and a website from Sites or a typed site value. The account list is built inline rather
        /// than through AddDropDownList because it also needs a DropDownListEvents child. That
        /// child calls OnAccountSelect when an item is picked.
        /// </summary>
        private void RenderAccounts(RenderTreeBuilder builder)
        {
            OpenGrid(builder, 74, "ae-grid0", "grid-template-columns:1fr;");

            OpenFieldset(builder, 77, "grid-row:1;background-color:whitesmoke;", "<legend><b>Login Account</b></legend>");
            OpenGrid(builder, 80, "ae-grid", "grid-template-columns:auto auto 1fr auto auto;");
            OpenGrid(builder, 83, "ae-grid0", "grid-column:1/span 5;grid-template-columns:auto 1fr;");
            // This button has only a title, no text, so its look comes from its CSS class. It
            // sends "Accounts_AddAccount" to HandleAction.
            AddButton(builder, 86, "ae-button-googlelogin", "grid-row:1;grid-column:1;", () => HandleAction("Accounts_AddAccount"), title: "add");
            builder.AddMarkupContent(92, "<div style=\"grid-column:2;align-self:center;\">to add an account</div>");
            builder.CloseElement();

            builder.AddMarkupContent(94, "<div style=\"grid-row:2;grid-column:1;align-self:center;\">Account</div>");
            OpenCell(builder, 95, "grid-row:2;grid-column:2/span 3;");
            // Both the value type and the item type are string, so items in Accounts are shown and
            // stored as they are, with no field mapping.
            builder.OpenComponent<SfDropDownList<string, string>>(97);
            builder.AddComponentParameter(98, "DataSource", Accounts);
            builder.AddComponentParameter(99, "AllowFiltering", true);
            builder.AddComponentParameter(100, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
            builder.AddComponentParameter(101, "PopupHeight", "250px");
            // Value, ValueChanged and ValueExpression together are the three parameters that
            // @bind-Value would produce for selectedAccount.
            builder.AddComponentParameter(102, "Value", selectedAccount);
            builder.AddComponentParameter(103, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedAccount = value));
            builder.AddComponentParameter(104, "ValueExpression", (Expression<Func<string>>)(() => selectedAccount));
            builder.AddAttribute(105, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DropDownListEvents<string, string>>(106);
                // OnAccountSelect receives the SelectEventArgs for the picked item. It is
                // registered in addition to the ValueChanged binding above.
                content.AddComponentParameter(107, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<string>>(this, OnAccountSelect));
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            // The delete and refresh icon buttons sit beside the account list and send their
            // action codes to HandleAction.
            AddButton(builder, 109, "ae-button-delete", "grid-row:2;grid-column:5;align-self: center;", () => HandleAction("Accounts_DeleteAccount"), title: "delete");
            AddButton(builder, 115, "ae-button-refresh", "grid-row:2;grid-column:6;align-self: center;", () => HandleAction("Accounts_RefreshAccount"), title: "refresh");

            builder.AddMarkupContent(121, "<div style=\"grid-row:3;grid-column:2;align-self:center;\">or value</div>");
            OpenCell(builder, 122, "grid-row:3;grid-column:3/span 4;");
            // The typed account value has no ValueExpression, and changes go to
            // OnAccountValueChanged instead of a direct assignment. That handler therefore decides
            // what ends up in AccountValue.
            builder.OpenComponent<SfTextBox>(124);
            builder.AddComponentParameter(125, "Value", AccountValue);
            builder.AddComponentParameter(126, "ValueChanged", EventCallback.Factory.Create<string>(this, OnAccountValueChanged));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            // These closes end the inner grid and then the Login Account fieldset.
            builder.CloseElement();

            OpenFieldset(builder, 128, "grid-row:2;background-color:whitesmoke;", "<legend><b>Website</b></legend>");
            OpenGrid(builder, 131, "ae-grid", "grid-template-columns:auto auto 1fr auto;");
            builder.AddMarkupContent(134, "<div style=\"grid-row:1;grid-column:1;align-self:center;\">Site</div>");
            OpenCell(builder, 135, "grid-row:1; grid-column:2/span 3;");
            // The true argument is allowFiltering, so the site list can be searched with a
            // contains filter inside a 350px popup.
            AddDropDownList(builder, 137, Sites, SelectedSite, value => SelectedSite = value, () => SelectedSite, "350px", true);
            builder.CloseElement();
            builder.AddMarkupContent(146, "<div style=\"grid-row:2; grid-column:2; align-self:center;\">or value</div>");
            OpenCell(builder, 147, "grid-row:2; grid-column:3/span 2;");
            // SiteValue is a typed alternative to picking from Sites, bound two-way with no extra
            // handler.
            AddTextBox(builder, 149, SiteValue, value => SiteValue = value, () => SiteValue);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Closes the one-column grid that stacks the two fieldsets.
            builder.CloseElement();
        }

        /// <summary>
        /// Fields panel on a six-column grid: columns 1 to 3 hold dimensions and 4 to 6 hold
        /// metrics. Each side has a picker drop-down, a delete button and a list box that can be
        /// reordered by drag and drop. The Multi-Query fieldset spans the top row.
        /// </summary>
        private void RenderFields(RenderTreeBuilder builder)
        {
            OpenGrid(builder, 157, "ae-grid", "grid-template-columns:1fr auto auto 1fr auto auto;");

            OpenFieldset(builder, 160, "grid-row:1;grid-column:1/span 6;background-color:whitesmoke;", "<legend><b>Split Into Multiple Queries By</b></legend>");
            OpenGrid(builder, 163, "ae-grid", "grid-row:1;grid-column:1/span 6;grid-template-columns:auto auto 1fr;");
            // Multi-Query controls appear only when DateComparison and FilterComparison both equal
            // "none". The Date Comparison and Filter Comparison panels check the other two
            // features in the same way, so each feature is offered only while the other two are at
            // their none values.
            if (DateComparison == "none" && FilterComparison == "none")
            {
                OpenCell(builder, 166, "grid-column:1;");
                // keyValueFields stores each item's Key as the value and shows its Value as the
                // text.
                AddDropDownList(builder, 168, MultiQueryTypes, MultiQueryType, value => MultiQueryType = value, () => MultiQueryType, "350px", keyValueFields: true);
                builder.CloseElement();
                // The period drop-down and the count box both use grid column 2.
                // ShowMultiQueryPeriod and ShowMultiQueryCount decide which of them appear.
                if (ShowMultiQueryPeriod)
                {
                    OpenCell(builder, 178, "grid-column:2;");
                    AddDropDownList(builder, 180, MultiQueryPeriods, MultiQueryPeriod, value => MultiQueryPeriod = value, () => MultiQueryPeriod, "80px", width: "70px");
                    builder.CloseElement();
                }
                if (ShowMultiQueryCount)
                {
                    OpenCell(builder, 187, "grid-column:2;");
                    // MultiQueryCount is held as text in a 40px box, so this code does no number
                    // check.
                    AddTextBox(builder, 189, MultiQueryCount, value => MultiQueryCount = value, () => MultiQueryCount, width: "40px");
                    builder.CloseElement();
                }
                // The field drop-down is hidden while MultiQueryType equals "None", compared with
                // a capital N, unlike the lowercase "none" of the comparison values.
                if (MultiQueryType != "None")
                {
                    OpenCell(builder, 194, "grid-column:3;");
                    AddDropDownList(builder, 196, MultiQueryFields, MultiQueryField, value => MultiQueryField = value, () => MultiQueryField, "350px", keyValueFields: true);
                    builder.CloseElement();
                }
            }
            else
            {
                // Shown in place of the Multi-Query controls while either comparison is active.
                builder.AddMarkupContent(206, "<div class=\"ae-text-green\">Multi-Query cannot be mixed with Date Comparison or Filter Comparison</div>");
            }
            builder.CloseElement();
            builder.CloseElement();

            OpenCell(builder, 208, "grid-row:2; grid-column:1/span 3;");
            // This picker has no bound Value. Picking an item calls OnDimensionSelect, closing the
            // list calls OnDimensionClosed, and the component instance is stored in
            // dimensionDropDown.
            AddFieldPicker(builder, 210, AvailableDimensions, "add dimension", OnDimensionSelect, OnDimensionClosed, dropDown => dimensionDropDown = dropDown);
            builder.CloseElement();
            builder.AddMarkupContent(226, "<div style=\"grid-row:3;grid-column:1;\"><b>Dimensions</b></div>");
            builder.AddMarkupContent(227, "<div style=\"grid-row:3;grid-column:2;justify-self:end; color:forestgreen;\">drag and drop to reorder</div>");
            // Sends "FieldsDimensions_Delete" to FieldsClick. The current selection is held in
            // SelectedDimensions by the list box below.
            AddButton(builder, 228, "ae-button-delete", "grid-row:3;grid-column:3; align-self: center;", () => FieldsClick("FieldsDimensions_Delete"), title: "delete");
            OpenCell(builder, 234, "grid-row:4;grid-column:1/span 3");
            // Shows Dimensions with multiple selection and drag-and-drop reordering. It maps Key
            // and Value, binds the selection to SelectedDimensions and stores the instance in
            // dimensionListBox.
            AddListBox(builder, 236, Dimensions, "200px", SelectedDimensions, value => SelectedDimensions = value, () => SelectedDimensions, true, listBox => dimensionListBox = listBox);
            builder.CloseElement();

            OpenCell(builder, 252, "grid-row:2;grid-column:4/span 3;");
            // Metric picker, the same as the dimension picker but wired to OnMetricSelect,
            // OnMetricClosed and metricDropDown.
            AddFieldPicker(builder, 254, AvailableMetrics, "add metric", OnMetricSelect, OnMetricClosed, dropDown => metricDropDown = dropDown);
            builder.CloseElement();
            builder.AddMarkupContent(270, "<div style=\"grid-row:3;grid-column:4;\"><b>Metrics *</b></div>");
            builder.AddMarkupContent(271, "<div style=\"grid-row:3;grid-column:5;justify-self:end; color:forestgreen;\">drag and drop to reorder</div>");
            AddButton(builder, 272, "ae-button-delete", "grid-row:3;grid-column:6; align-self: center;", () => FieldsClick("FieldsMetrics_Delete"), title: "delete");
            OpenCell(builder, 278, "grid-row:4;grid-column:4/span 3;");
            // Metric list box, bound to SelectedMetrics and stored in metricListBox. Metrics are
            // marked required by the asterisk in their header.
            AddListBox(builder, 280, Metrics, "200px", SelectedMetrics, value => SelectedMetrics = value, () => SelectedMetrics, true, listBox => metricListBox = listBox);
            builder.CloseElement();

            // The rules stated here are shown as text only. This rendering code does not apply
            // them.
            builder.AddMarkupContent(296, "<div style=\"grid-row:5;grid-column:1/span 6;color:forestgreen;\">Hour cannot be used with Date; Search appearance cannot be used with other dimensions.</div>");
            builder.CloseElement();
        }

        /// <summary>
        /// Date panel: an SfTab whose SelectedItem is a tab index bound two-way to SelectedDateTab.
        /// Following the order the tabs are added, 0 is Preset Range and 1 is Date Range.
        /// </summary>
        private void RenderDates(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfTab>(301);
            builder.AddComponentParameter(302, "SelectedItem", SelectedDateTab);
            builder.AddComponentParameter(303, "SelectedItemChanged", EventCallback.Factory.Create<int>(this, value => SelectedDateTab = value));
            builder.AddAttribute(304, "ChildContent", (RenderFragment)(tab =>
            {
                tab.OpenComponent<TabItems>(305);
                tab.AddAttribute(306, "ChildContent", (RenderFragment)(items =>
                {
                    // Each AddTabItem opens its own region, so 307 and 343 only need to differ
                    // from each other.
                    AddTabItem(items, 307, "Preset Range", RenderPresetRange);
                    AddTabItem(items, 343, "Date Range", RenderDateRange);
                }));
                tab.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Preset tab: the fresh-data checkboxes in row 1, then a preset drop-down bound to
        /// datePreset in row 2, then a note in row 3.
        /// </summary>
        private void RenderPresetRange(RenderTreeBuilder builder)
        {
            OpenGrid(builder, 311, "ae-grid", "grid-template-columns:auto 1fr;");
            // RenderFreshDataOptions opens a region at 314, so its inner numbers start again at 0.
            // The Date Range tab reuses the same method at 350.
            RenderFreshDataOptions(builder, 314);
            OpenGrid(builder, 328, "ae-grid0", "grid-row:2;grid-column:1/span 2;grid-template-columns:auto 1fr;");
            builder.AddMarkupContent(331, "<div style=\"grid-column:1;align-self:center;\">Preset</div>");
            OpenCell(builder, 332, "grid-column: 2;");
            // Not filtered and not keyed, so DatePresets items are used as they are, with a 300px
            // popup.
            AddDropDownList(builder, 334, DatePresets, datePreset, value => datePreset = value, () => datePreset, "300px");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(341, "<div style=\"grid-row:3;grid-column:1/span 2;color:forestgreen;\">Today and Yesterday may only be available with Fresh Data</div>");
            builder.CloseElement();
        }

        /// <summary>
        /// Date Range tab with three rows, Start, Duration and End, each turned on by a checkbox.
        /// Start and End each offer three radio modes: a fixed date, the start or end of a period,
        /// or a typed value. The radio values come from aeCore.AeStrings entries and are written to
        /// startDateMode or endDateMode.
        /// </summary>
        private void RenderDateRange(RenderTreeBuilder builder)
        {
            OpenGrid(builder, 347, "ae-grid", "grid-template-columns:auto 1fr;");
            RenderFreshDataOptions(builder, 350);
            OpenGrid(builder, 364, "ae-grid0", "grid-row:2;grid-column:1/span 2;grid-template-columns:auto auto 1fr; grid-template-rows:auto auto auto;");

            OpenCell(builder, 367, "grid-row:1; grid-column:1;");
            // UseStartDate only records whether a start is used. The fieldset beside it stays
            // enabled whatever its value.
            AddCheckBox(builder, 369, "Start", UseStartDate, value => UseStartDate = value, () => UseStartDate);
            builder.CloseElement();
            // With a null legend, OpenFieldset uses only 375 and 376, so the grid inside starts at
            // 377.
            OpenFieldset(builder, 375, "grid-row:1; grid-column: 2 / span 2;background-color:whitesmoke;", null);
            OpenGrid(builder, 377, "ae-grid", "grid-template-columns:auto 1fr; grid-template-rows:auto auto auto;");
            OpenCell(builder, 380, "grid-row:1; grid-column: 1; align-self:center;");
            // All three start radios share the group name "rbDateStart" and the selected value
            // startDateMode. A radio shows as checked when startDateMode equals its own value.
            AddRadioButton(builder, 382, "Start on", "rbDateStart", aeCore.AeStrings[99], startDateMode, value => startDateMode = value, () => startDateMode);
            builder.CloseElement();
            OpenCell(builder, 390, "grid-row:1; grid-column: 2/span 2;");
            // A non-nullable DateTime picker that shows dates in DateFormat, bound to startDate.
            AddDateTimePicker(builder, 392, startDate, value => startDate = value, () => startDate);
            builder.CloseElement();
            OpenCell(builder, 398, "grid-row:2; grid-column: 1; align-self:center;");
            AddRadioButton(builder, 400, "Start of", "rbDateStart", aeCore.AeStrings[100], startDateMode, value => startDateMode = value, () => startDateMode);
            builder.CloseElement();
            OpenCell(builder, 408, "grid-row:2; grid-column: 2/span 2;");
            // The period picked here is used by the "Start of" mode. It is bound to startPeriod
            // with no popup height or filter.
            AddDropDownList(builder, 410, StartPeriods, startPeriod, value => startPeriod = value, () => startPeriod);
            builder.CloseElement();
            OpenCell(builder, 416, "grid-row:3; grid-column: 1; align-self:center;");
            AddRadioButton(builder, 418, "Value", "rbDateStart", aeCore.AeStrings[101], startDateMode, value => startDateMode = value, () => startDateMode);
            builder.CloseElement();
            OpenCell(builder, 426, "grid-row:3; grid-column: 2;");
            // Free-text start value for the third mode, kept in startValue.
            AddTextBox(builder, 428, startValue, value => startValue = value, () => startValue);
            builder.CloseElement();
            builder.CloseElement();
            // Closes the inner start grid, then the start fieldset.
            builder.CloseElement();

            OpenCell(builder, 433, "grid-row:2; grid-column:1;");
            // Duration row: a checkbox, a count kept as text in durationCount, and a unit picked
            // from DurationUnits.
            AddCheckBox(builder, 435, "Duration", useDuration, value => useDuration = value, () => useDuration);
            builder.CloseElement();
            OpenCell(builder, 441, "grid-row:2; grid-column: 2;");
            AddTextBox(builder, 443, durationCount, value => durationCount = value, () => durationCount);
            builder.CloseElement();
            OpenCell(builder, 448, "grid-row:2; grid-column: 3;");
            AddDropDownList(builder, 450, DurationUnits, durationUnit, value => durationUnit = value, () => durationUnit);
            builder.CloseElement();

            OpenCell(builder, 456, "grid-row:3; grid-column:1;");
            // End row, built the same way as the Start row but with its own fields and radio
            // group.
            AddCheckBox(builder, 458, "End", useEndDate, value => useEndDate = value, () => useEndDate);
            builder.CloseElement();
            OpenFieldset(builder, 464, "grid-row:3; grid-column: 2 / span 2;background-color:whitesmoke;", null);
            OpenGrid(builder, 466, "ae-grid", "grid-template-columns:auto 1fr; grid-template-rows:auto auto auto;");
            OpenCell(builder, 469, "grid-row:1; grid-column: 1; align-self:center;");
            // The "rbDateEnd" group is separate from "rbDateStart", so choosing an end mode does
            // not uncheck the start mode.
            AddRadioButton(builder, 471, "End on", "rbDateEnd", aeCore.AeStrings[117], endDateMode, value => endDateMode = value, () => endDateMode);
            builder.CloseElement();
            OpenCell(builder, 479, "grid-row:1; grid-column: 2/span 2;");
            AddDateTimePicker(builder, 481, endDate, value => endDate = value, () => endDate);
            builder.CloseElement();
            OpenCell(builder, 487, "grid-row:2; grid-column: 1; align-self:center;");
            AddRadioButton(builder, 489, "End of", "rbDateEnd", aeCore.AeStrings[118], endDateMode, value => endDateMode = value, () => endDateMode);
            builder.CloseElement();
            OpenCell(builder, 497, "grid-row:2; grid-column: 2/span 2;");
            AddDropDownList(builder, 499, EndPeriods, endPeriod, value => endPeriod = value, () => endPeriod);
            builder.CloseElement();
            OpenCell(builder, 505, "grid-row:3; grid-column: 1; align-self:center;");
            AddRadioButton(builder, 507, "Value", "rbDateEnd", aeCore.AeStrings[119], endDateMode, value => endDateMode = value, () => endDateMode);
            builder.CloseElement();
            OpenCell(builder, 515, "grid-row:3; grid-column: 2;");
            AddTextBox(builder, 517, endValue, value => endValue = value, () => endValue);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Closes the three-row grid opened at 364, so the note that follows lands in row 3 of
            // the outer grid.
            builder.CloseElement();
            builder.AddMarkupContent(522, "<div style=\"grid-row:3;grid-column:1/span 2;color:forestgreen;\">Today and Yesterday may only be available with Fresh Data</div>");
            // Closes the outer tab grid opened at 347.
            builder.CloseElement();
        }

        /// <summary>
        /// Adds the fresh-data checkboxes to row 1 of the caller's grid. The region at sequence
        /// restarts numbering at 0, so each caller only needs to choose one starting number. The
        /// second checkbox appears only while IncludeFreshData is true. Clearing the first box
        /// hides the second but does not reset AddIncompleteColumn.
        /// </summary>
        private void RenderFreshDataOptions(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            OpenCell(builder, 0, "grid-row:1;");
            AddCheckBox(builder, 2, "Include fresh data (may be incomplete)", IncludeFreshData, value => IncludeFreshData = value, () => IncludeFreshData);
            builder.CloseElement();
            if (IncludeFreshData)
            {
                OpenCell(builder, 3, "grid-row:1;grid-column:2;");
                AddCheckBox(builder, 5, "Add 'Incomplete data' column", AddIncompleteColumn, value => AddIncompleteColumn = value, () => AddIncompleteColumn);
                builder.CloseElement();
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// Five radios in the "DateComparison" group set DateComparison to none, previousperiod,
        /// previousweek, previousyear or custom. Difference and % Changed checkboxes appear for any
        /// value except none. Custom also adds two fieldsets that set the comparison start and end,
        /// each either as a date or as a typed value.
        /// </summary>
        private void RenderDateComparison(RenderTreeBuilder builder)
        {
            OpenGrid(builder, 527, "ae-grid0", "grid-template-columns:auto auto 1fr;");
            // Date comparison is offered only when MultiQueryType is "None" and FilterComparison
            // is "none". Otherwise only the message in the else branch is shown.
            if (MultiQueryType == "None" && FilterComparison == "none")
            {
                OpenGrid(builder, 530, "ae-grid0", "grid-row:1;grid-column:1/span 3; grid-template-rows:auto;grid-template-columns:1fr auto auto auto auto;");
                OpenCell(builder, 533, "grid-row:1;grid-column:1;");
                // nameof(DateComparison) makes the group name the string "DateComparison", which
                // keeps this group apart from the others in the form.
                AddRadioButton(builder, 535, "No Comparison", nameof(DateComparison), "none", DateComparison, value => DateComparison = value, () => DateComparison);
                builder.CloseElement();
                OpenCell(builder, 543, "grid-row:1;grid-column:2;");
                AddRadioButton(builder, 545, "Previous Period", nameof(DateComparison), "previousperiod", DateComparison, value => DateComparison = value, () => DateComparison);
                builder.CloseElement();
                OpenCell(builder, 553, "grid-row:1;grid-column:3;");
                AddRadioButton(builder, 555, "Same Day Last Week", nameof(DateComparison), "previousweek", DateComparison, value => DateComparison = value, () => DateComparison);
                builder.CloseElement();
                OpenCell(builder, 563, "grid-row:1;grid-column:4;");
                AddRadioButton(builder, 565, "Year Over Year", nameof(DateComparison), "previousyear", DateComparison, value => DateComparison = value, () => DateComparison);
                builder.CloseElement();
                OpenCell(builder, 573, "grid-row:1;grid-column:5;");
                AddRadioButton(builder, 575, "Custom", nameof(DateComparison), "custom", DateComparison, value => DateComparison = value, () => DateComparison);
                builder.CloseElement();
                builder.CloseElement();

                // Row 2 only appears once a comparison is chosen, so the Difference and % Changed
                // flags are hidden, but keep their values, while DateComparison is none.
                if (DateComparison != "none")
                {
                    builder.AddMarkupContent(582, "<div style=\"grid-row:2; grid-column: 1; align-self:center;\">Add column</div>");
                    OpenCell(builder, 583, "grid-row:2; grid-column:2;");
                    AddCheckBox(builder, 585, "Difference", dateCompareDifference, value => dateCompareDifference = value, () => dateCompareDifference);
                    builder.CloseElement();
                    OpenCell(builder, 591, "grid-row:2; grid-column:3;");
                    AddCheckBox(builder, 593, "% Changed", dateComparePercentChange, value => dateComparePercentChange = value, () => dateComparePercentChange);
                    builder.CloseElement();
                }
                // Custom comparison: rows 3 and 4 hold the start and end fieldsets.
                if (DateComparison == "custom")
                {
                    OpenFieldset(builder, 598, "grid-row:3;grid-column:1/span 3;background-color:whitesmoke;", "<legend>Compare Start Date</legend>");
                    OpenGrid(builder, 601, "ae-grid", "grid-template-columns:auto 1fr auto; grid-template-rows:auto auto;");
                    OpenCell(builder, 604, "grid-row:1; grid-column: 1; align-self:center;");
                    // In group "rbCompareStart", compareStartMode becomes the literal "date" or
                    // "value". The main date range instead takes its mode values from
                    // aeCore.AeStrings.
                    AddRadioButton(builder, 606, "Start date", "rbCompareStart", "date", compareStartMode, value => compareStartMode = value, () => compareStartMode);
                    builder.CloseElement();
                    OpenCell(builder, 614, "grid-row:1; grid-column: 2/span 2;");
                    AddDateTimePicker(builder, 616, compareStartDate, value => compareStartDate = value, () => compareStartDate);
                    builder.CloseElement();
                    OpenCell(builder, 622, "grid-row:2; grid-column: 1; align-self:center;");
                    AddRadioButton(builder, 624, "Start value", "rbCompareStart", "value", compareStartMode, value => compareStartMode = value, () => compareStartMode);
                    builder.CloseElement();
                    OpenCell(builder, 632, "grid-row:2; grid-column:2;");
                    // Typed comparison start, used with the "value" mode and kept in
                    // compareStartValue.
                    AddTextBox(builder, 634, compareStartValue, value => compareStartValue = value, () => compareStartValue);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();

                    OpenFieldset(builder, 638, "grid-row:4;grid-column:1/span 3;background-color:whitesmoke;", "<legend>Compare End Date</legend>");
                    OpenGrid(builder, 641, "ae-grid", "grid-template-columns:auto 1fr auto; grid-template-rows:auto auto;");
                    OpenCell(builder, 644, "grid-row:1; grid-column: 1; align-self:center;");
                    // In group "rbCompareEnd", compareEndMode is set the same way, to "date" or
                    // "value".
                    AddRadioButton(builder, 646, "End date", "rbCompareEnd", "date", compareEndMode, value => compareEndMode = value, () => compareEndMode);
                    builder.CloseElement();
                    OpenCell(builder, 654, "grid-row:1; grid-column: 2/span 2;");
                    AddDateTimePicker(builder, 656, compareEndDate, value => compareEndDate = value, () => compareEndDate);
                    builder.CloseElement();
                    OpenCell(builder, 662, "grid-row:2; grid-column: 1; align-self:center;");
                    AddRadioButton(builder, 664, "End value", "rbCompareEnd", "value", compareEndMode, value => compareEndMode = value, () => compareEndMode);
                    builder.CloseElement();
                    OpenCell(builder, 672, "grid-row:2; grid-column:2;");
                    AddTextBox(builder, 674, compareEndValue, value => compareEndValue = value, () => compareEndValue);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else
            {
                // Shown in place of all date comparison controls while Multi-Query or filter
                // comparison is active.
                builder.AddMarkupContent(678, "<div class=\"ae-text-green\">Date Comparison cannot be mixed with Multi-Query or Filter Comparison</div>");
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Six filter rows, numbered 1 to 6, in one grid. Each row pairs a drop-down with a
        /// free-text value. The two booleans are allowFiltering and keyValueFields. For example,
        /// Country passes true, true, so its list is searchable and stores each item's Key while
        /// showing its Value. Devices passes false, false, so its items are used with no filter and
        /// no field mapping.
        /// </summary>
        private void RenderFilters(RenderTreeBuilder builder)
        {
            OpenGrid(builder, 683, "ae-grid0", "grid-template-columns:auto auto 1fr auto;grid-template-rows:auto auto auto auto auto auto; ");
            // Each AddFilterRow opens a region at its sequence, so 686, 705 and the rest only need
            // to be distinct and rising. The row number decides which grid row the label,
            // drop-down and text box go in.
            AddFilterRow(builder, 686, 1, "Query", QueryFilterOptions, true, false,
                queryFilter, value => queryFilter = value, () => queryFilter,
                queryFilterValue, value => queryFilterValue = value, () => queryFilterValue);
            AddFilterRow(builder, 705, 2, "Page", PageFilterOptions, true, false,
                pageFilter, value => pageFilter = value, () => pageFilter,
                pageFilterValue, value => pageFilterValue = value, () => pageFilterValue);
            AddFilterRow(builder, 724, 3, "Country", CountryFilterOptions, true, true,
                countryFilter, value => countryFilter = value, () => countryFilter,
                countryFilterValue, value => countryFilterValue = value, () => countryFilterValue);
            AddFilterRow(builder, 747, 4, "Devices", DeviceFilterOptions, false, false,
                deviceFilter, value => deviceFilter = value, () => deviceFilter,
                deviceFilterValue, value => deviceFilterValue = value, () => deviceFilterValue);
            AddFilterRow(builder, 764, 5, "Type", TypeFilterOptions, false, false,
                typeFilter, value => typeFilter = value, () => typeFilter,
                typeFilterValue, value => typeFilterValue = value, () => typeFilterValue);
            AddFilterRow(builder, 781, 6, "Appearance", AppearanceFilterOptions, true, true,
                appearanceFilter, value => appearanceFilter = value, () => appearanceFilter,
                appearanceFilterValue, value => appearanceFilterValue = value, () => appearanceFilterValue);
            builder.CloseElement();
        }

        /// <summary>
        /// Second filter set used for comparison. Two radios in the "FilterComparison" group choose
        /// none or comparison. With comparison selected, the panel shows Difference and % Changed
        /// checkboxes, base and this filter names, and six compare* filter rows. Like the other two
        /// exclusive panels, it shows only a message unless MultiQueryType is "None" and
        /// DateComparison is "none".
        /// </summary>
        private void RenderFilterComparison(RenderTreeBuilder builder)
        {
            OpenGrid(builder, 807, "ae-grid0", "grid-template-columns:auto auto 1fr;");
            if (MultiQueryType == "None" && DateComparison == "none")
            {
                OpenGrid(builder, 810, "ae-grid0", "grid-row:1;grid-column:1/span 3; grid-template-rows:auto;grid-template-columns:1fr 1fr 1fr 1fr;");
                OpenCell(builder, 813, "grid-column:1;");
                AddRadioButton(builder, 815, "No Comparison", nameof(FilterComparison), "none", FilterComparison, value => FilterComparison = value, () => FilterComparison);
                builder.CloseElement();
                OpenCell(builder, 823, "grid-column:2;");
                AddRadioButton(builder, 825, "Compare to Filter", nameof(FilterComparison), "comparison", FilterComparison, value => FilterComparison = value, () => FilterComparison);
                builder.CloseElement();
                builder.CloseElement();

                // The extra controls render only for the literal "comparison". Any other value
                // shows just the two radios.
                if (FilterComparison == "comparison")
                {
                    builder.AddMarkupContent(832, "<div style=\"grid-row:2; grid-column: 1; align-self:center;\">Add column</div>");
                    OpenCell(builder, 833, "grid-row:2; grid-column:2;");
                    AddCheckBox(builder, 835, "Difference", filterCompareDifference, value => filterCompareDifference = value, () => filterCompareDifference);
                    builder.CloseElement();
                    OpenCell(builder, 841, "grid-row:2; grid-column:3;");
                    AddCheckBox(builder, 843, "% Changed", filterComparePercentChange, value => filterComparePercentChange = value, () => filterComparePercentChange);
                    builder.CloseElement();

                    // Names for the two filter sets, kept as text in BaseFilterName and
                    // ThisFilterName.
                    OpenGrid(builder, 848, "ae-grid0", "grid-row:3;grid-column:1/span 3;grid-template-columns:auto 1fr auto 1fr;");
                    builder.AddMarkupContent(851, "<div style=\"grid-row:1;grid-column:1;align-self:center;\"><b>Base Filter Name</b></div>");
                    OpenCell(builder, 852, "grid-row:1;grid-column:2;");
                    AddTextBox(builder, 854, BaseFilterName, value => BaseFilterName = value, () => BaseFilterName);
                    builder.CloseElement();
                    builder.AddMarkupContent(859, "<div style=\"grid-row:1;grid-column:3;align-self:center;\"><b>This Filter Name</b></div>");
                    OpenCell(builder, 860, "grid-row:1;grid-column:4;");
                    AddTextBox(builder, 862, ThisFilterName, value => ThisFilterName = value, () => ThisFilterName);
                    builder.CloseElement();
                    builder.CloseElement();

                    // Same layout and flags as the Filters panel, but with compare* option lists
                    // and fields, so the comparison filter keeps its own state apart from the base
                    // filter.
                    OpenGrid(builder, 866, "ae-grid0", "grid-row:4;grid-column:1/span 3;grid-template-columns:auto auto 1fr auto;grid-template-rows:auto auto auto auto auto auto; ");
                    AddFilterRow(builder, 869, 1, "Query", CompareQueryFilterOptions, true, false,
                        compareQueryFilter, value => compareQueryFilter = value, () => compareQueryFilter,
                        compareQueryFilterValue, value => compareQueryFilterValue = value, () => compareQueryFilterValue);
                    AddFilterRow(builder, 888, 2, "Page", ComparePageFilterOptions, true, false,
                        comparePageFilter, value => comparePageFilter = value, () => comparePageFilter,
                        comparePageFilterValue, value => comparePageFilterValue = value, () => comparePageFilterValue);
                    AddFilterRow(builder, 907, 3, "Country", CompareCountryFilterOptions, true, true,
                        compareCountryFilter, value => compareCountryFilter = value, () => compareCountryFilter,
                        compareCountryFilterValue, value => compareCountryFilterValue = value, () => compareCountryFilterValue);
                    AddFilterRow(builder, 930, 4, "Devices", CompareDeviceFilterOptions, false, false,
                        compareDeviceFilter, value => compareDeviceFilter = value, () => compareDeviceFilter,
                        compareDeviceFilterValue, value => compareDeviceFilterValue = value, () => compareDeviceFilterValue);
                    AddFilterRow(builder, 947, 5, "Type", CompareTypeFilterOptions, false, false,
                        compareTypeFilter, value => compareTypeFilter = value, () => compareTypeFilter,
                        compareTypeFilterValue, value => compareTypeFilterValue = value, () => compareTypeFilterValue);
                    AddFilterRow(builder, 964, 6, "Appearance", CompareAppearanceFilterOptions, true, true,
                        compareAppearanceFilter, value => compareAppearanceFilter = value, () => compareAppearanceFilter,
                        compareAppearanceFilterValue, value => compareAppearanceFilterValue = value, () => compareAppearanceFilterValue);
                    builder.CloseElement();
                }
            }
            else
            {
                // Shown in place of the filter comparison controls while Multi-Query or date
                // comparison is active.
                builder.AddMarkupContent(986, "<div class=\"ae-text-green\">Filter Comparison cannot be mixed with Multi-Query or Data Comparison</div>");
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Sort and Count panel. A column drop-down with Ascending and Descending buttons adds
        /// rules through SortClick. A list box shows SortRules with multiple selection and drag
        /// reordering, and a delete button sends "Sort_SortRuleDelete". A Count fieldset holds
        /// maxRows.
        /// </summary>
        private void RenderSortCount(RenderTreeBuilder builder)
        {
            OpenGrid(builder, 991, "ae-grid0", "grid-template-columns:1fr auto auto; grid-template-rows:auto 1fr;");

            OpenFieldset(builder, 994, "grid-row:1;grid-column:1/span 3;background-color:whitesmoke;", "<legend><b>Add Sorting Rule</b></legend>");
            OpenGrid(builder, 997, "ae-grid", "grid-template-columns:1fr;");
            OpenGrid(builder, 1000, "ae-grid0", "grid-row:1;grid-template-columns:auto 1fr;");
            builder.AddMarkupContent(1003, "<div style=\"grid-column:1;align-self:center;\">Column</div>");
            OpenCell(builder, 1004, "grid-column:2;");
            // The two true arguments are allowFiltering and keyValueFields, so the column list is
            // searchable and stores Key while showing Value.
            AddDropDownList(builder, 1006, SortColumns, sortColumn, value => sortColumn = value, () => sortColumn, "300px", true, true);
            builder.CloseElement();
            builder.CloseElement();
            OpenGrid(builder, 1019, "ae-grid0", "grid-row:2;grid-template-columns:1fr auto auto;");
            // The two buttons differ only in the action code they send to SortClick.
            AddButton(builder, 1022, "btn btn-secondary ae-green", "grid-column:2;", () => SortClick("Sort_SortRuleAscending"), "Ascending");
            AddButton(builder, 1028, "btn btn-secondary ae-green", "grid-column:3;", () => SortClick("Sort_SortRuleDescending"), "Descending");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            OpenGrid(builder, 1034, "ae-grid0", "grid-row:2;grid-template-columns:auto 1fr auto;");
            builder.AddMarkupContent(1037, "<div style=\"grid-column:1;\"><b>Sorting Rules</b></div>");
            builder.AddMarkupContent(1038, "<div class=\"ae-text-green\" style=\"grid-column:2;justify-self:end;\">drag and drop to reorder</div>");
            AddButton(builder, 1039, "ae-button-delete", "grid-column:3;align-self: center;", () => SortClick("Sort_SortRuleDelete"), title: "delete");
            builder.CloseElement();

            OpenCell(builder, 1045, "grid-row:3;grid-column:1/span 3;");
            // keyValueFields is false, so the list box gets no field settings and shows SortRules
            // items as they are. The selection is bound to selectedSortRules, and the instance is
            // stored in sortRuleListBox.
            AddListBox(builder, 1047, SortRules, "150px", selectedSortRules, value => selectedSortRules = value, () => selectedSortRules, false, listBox => sortRuleListBox = listBox);
            builder.CloseElement();

            OpenFieldset(builder, 1059, "grid-row:4;grid-column:1/span 3;background-color:whitesmoke;", "<legend><b>Count</b></legend>");
            OpenGrid(builder, 1062, "ae-grid", "grid-template-columns:auto 1fr auto;");
            builder.AddMarkupContent(1065, "<div style=\"grid-row:1; grid-column:1; align-self: center;\">Maximum Number Of Rows</div>");
            OpenCell(builder, 1066, "grid-row:1; grid-column:2;");
            // maxRows is held as text. The hint beside it says 0 means no limit, and this code
            // does no check of its own.
            AddTextBox(builder, 1068, maxRows, value => maxRows = value, () => maxRows);
            builder.CloseElement();
            builder.AddMarkupContent(1073, "<div style=\"grid-row:1; grid-column:3; align-self: center;\" class=\"ae-green-text\">0 for no limit</div>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Output options laid out as pairs of rows: a label with radios, then a hint line. Each
        /// radio group is named with nameof of its property: DateOutput, HourOutput,
        /// DateRangeOutput, MultiQueryHeaders and FieldNames. That keeps the groups apart and lets
        /// each one write its chosen value string into that property.
        /// </summary>
        private void RenderOptions(RenderTreeBuilder builder)
        {
            OpenGrid(builder, 1078, "ae-grid0", "grid-template-columns:auto auto auto 1fr auto;");

            builder.AddMarkupContent(1081, "<div style=\"grid-row:1;grid-column:1;align-self:center;\"><b>Dates</b></div>");
            OpenCell(builder, 1082, "grid-row:1;grid-column:2;align-self:center;");
            // DateOutput becomes "exceldate" or "text".
            AddRadioButton(builder, 1084, "Excel Date", nameof(DateOutput), "exceldate", DateOutput, value => DateOutput = value, () => DateOutput);
            builder.CloseElement();
            OpenCell(builder, 1092, "grid-row:1;grid-column:3;align-self:center;");
            AddRadioButton(builder, 1094, "Text", nameof(DateOutput), "text", DateOutput, value => DateOutput = value, () => DateOutput);
            builder.CloseElement();
            OpenCell(builder, 1102, "grid-row:1;grid-column:4;align-self:center;");
            // The date text format box stays editable whichever DateOutput radio is checked.
            AddTextBox(builder, 1104, dateTextFormat, value => dateTextFormat = value, () => dateTextFormat);
            builder.CloseElement();
            // Sends "ButtonDateCodes" to HandleAction.
            AddButton(builder, 1109, "btn btn-secondary", "grid-row:1;grid-column:5;align-self:center;", () => HandleAction("ButtonDateCodes"), "See Codes");
            builder.AddMarkupContent(1115, "<div style=\"grid-row:2;grid-column:2/span 4;\" class=\"ae-text-green\">Date column as an Excel date or as a text string.</div>");

            builder.AddMarkupContent(1116, "<div style=\"grid-row:3;grid-column:1;align-self:center;\"><b>Hour</b></div>");
            // A nested four-column grid holds the two Hour radios and two format boxes on one
            // line, with the format columns sized 3fr and 2fr.
            OpenGrid(builder, 1117, "ae-grid0", "grid-row:3;grid-column:2/span 4;grid-template-columns:auto auto 3fr 2fr;");
            OpenCell(builder, 1120, "grid-column:1;align-self:center;");
            AddRadioButton(builder, 1122, "Excel Date", nameof(HourOutput), "exceldate", HourOutput, value => HourOutput = value, () => HourOutput);
            builder.CloseElement();
            OpenCell(builder, 1130, "grid-column:2;align-self:center;");
            AddRadioButton(builder, 1132, "Date/Hour Text", nameof(HourOutput), "text", HourOutput, value => HourOutput = value, () => HourOutput);
            builder.CloseElement();
            OpenCell(builder, 1140, "grid-column:3;align-self:center;");
            // hourDateFormat and hourTextFormat are separate formats, shown side by side for the
            // date part and the hour part.
            AddTextBox(builder, 1142, hourDateFormat, value => hourDateFormat = value, () => hourDateFormat);
            builder.CloseElement();
            OpenCell(builder, 1147, "grid-column:4;align-self:center;");
            AddTextBox(builder, 1149, hourTextFormat, value => hourTextFormat = value, () => hourTextFormat);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(1154, "<div style=\"grid-row:4;grid-column:2/span 4;\" class=\"ae-text-green\">Hour column as an Excel date or as date and hour text strings.</div>");

            builder.AddMarkupContent(1155, "<div style=\"grid-row:5;grid-column:1;\"><b>Date Ranges</b></div>");
            OpenCell(builder, 1156, "grid-row:5;grid-column:2;");
            // DateRangeOutput becomes "date" or "range".
            AddRadioButton(builder, 1158, "Start Date Only", nameof(DateRangeOutput), "date", DateRangeOutput, value => DateRangeOutput = value, () => DateRangeOutput);
            builder.CloseElement();
            OpenCell(builder, 1166, "grid-row:5;grid-column:3/span 3;");
            AddRadioButton(builder, 1168, "Start and End Date", nameof(DateRangeOutput), "range", DateRangeOutput, value => DateRangeOutput = value, () => DateRangeOutput);
            builder.CloseElement();
            builder.AddMarkupContent(1176, "<div style=\"grid-row:6;grid-column:2/span 4;\" class=\"ae-text-green\">Multiple queries with date periods will show just the start date or both start date and end date.</div>");

            builder.AddMarkupContent(1177, "<div style=\"grid-row:7;grid-column:1;\"><b>Multi-Query Headers</b></div>");
            OpenCell(builder, 1178, "grid-row:7;grid-column:2;");
            // MultiQueryHeaders becomes "singleline" or "multiline". The labels show the two
            // header layouts.
            AddRadioButton(builder, 1180, "Dimension<space>Metric", nameof(MultiQueryHeaders), "singleline", MultiQueryHeaders, value => MultiQueryHeaders = value, () => MultiQueryHeaders);
            builder.CloseElement();
            OpenCell(builder, 1188, "grid-row:7;grid-column:3/span 3;");
            AddRadioButton(builder, 1190, "[Dimension]<newline>Metric", nameof(MultiQueryHeaders), "multiline", MultiQueryHeaders, value => MultiQueryHeaders = value, () => MultiQueryHeaders);
            builder.CloseElement();
            builder.AddMarkupContent(1198, "<div style=\"grid-row:8;grid-column:2/span 4;\" class=\"ae-text-green\">Metrics like Session Duration are provided in Seconds, but select Days if you want to format as Time.</div>");

            builder.AddMarkupContent(1199, "<div style=\"grid-row:9;grid-column:1;\"><b>Field Names</b></div>");
            OpenCell(builder, 1200, "grid-row:9;grid-column:2;");
            // The Pretty Name value comes from aeCore.AeStrings[482], while API Name uses the
            // literal "apiname".
            AddRadioButton(builder, 1202, "Pretty Name", nameof(FieldNames), aeCore.AeStrings[482], FieldNames, value => FieldNames = value, () => FieldNames);
            builder.CloseElement();
            OpenCell(builder, 1210, "grid-row:9;grid-column:3/span 3;");
            AddRadioButton(builder, 1212, "API Name", nameof(FieldNames), "apiname", FieldNames, value => FieldNames = value, () => FieldNames);
            builder.CloseElement();
            builder.AddMarkupContent(1220, "<div style=\"grid-row:10;grid-column:2/span 4;\" class=\"ae-text-green\">Field names, countries and appearances show as they are in the web interface (e.g. 'United States', 'Clicks') or in the API (e.g. 'usa', 'clicks').</div>");

            // Closes the options grid opened at 1078.
            builder.CloseElement();
        }

        /// <summary>
        /// Opens a div with an inline style and leaves it open for the caller's content. It uses
        /// sequence and sequence + 1, so the caller's next number must be at least sequence + 2:
        /// OpenCell at 6 is followed by content at 8. Every call must be matched by one
        /// CloseElement.
        /// </summary>
        private static void OpenCell(RenderTreeBuilder builder, int sequence, string style)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "style", style);
        }

        /// <summary>
        /// Opens a div with a CSS class and an optional inline style, and leaves it open. It takes
        /// three slots, sequence to sequence + 2, and the third stays reserved even when style is
        /// null. That is why OpenGrid at 0 is followed by 3. The caller must close it.
        /// </summary>
        private static void OpenGrid(RenderTreeBuilder builder, int sequence, string cssClass, string style)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", cssClass);
            if (style != null)
            {
                // The style attribute is skipped entirely when null, rather than rendered as an
                // empty attribute.
                builder.AddAttribute(sequence + 2, "style", style);
            }
        }

        /// <summary>
        /// Opens a fieldset with an inline style and an optional legend, using sequence to sequence
        /// + 2. The legend is inserted as raw markup, so callers pass a full element such as a
        /// legend tag, and a null legend leaves the fieldset without one. The caller must close it.
        /// </summary>
        private static void OpenFieldset(RenderTreeBuilder builder, int sequence, string style, string legend)
        {
            builder.OpenElement(sequence, "fieldset");
            builder.AddAttribute(sequence + 1, "style", style);
            if (legend != null)
            {
                builder.AddMarkupContent(sequence + 2, legend);
            }
        }

        /// <summary>
        /// Adds one AccordionItem inside its own region, so its inner numbers 0 to 3 do not clash
        /// with other items. Expanded is set only when true, so other items keep the component's
        /// default. The header is added with AddContent as plain text, and content is passed as the
        /// ContentTemplate fragment.
        /// </summary>
        private static void AddAccordionItem(RenderTreeBuilder builder, int sequence, string header, RenderFragment content, bool expanded = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<AccordionItem>(0);
            if (expanded)
            {
                builder.AddComponentParameter(1, "Expanded", true);
            }
            builder.AddAttribute(2, "HeaderTemplate", (RenderFragment)(headerBuilder => headerBuilder.AddContent(0, header)));
            builder.AddAttribute(3, "ContentTemplate", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds one TabItem in its own region, with a plain-text header and the given fragment as
        /// its content.
        /// </summary>
        private static void AddTabItem(RenderTreeBuilder builder, int sequence, string header, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TabItem>(0);
            builder.AddAttribute(1, "HeaderTemplate", (RenderFragment)(headerBuilder => headerBuilder.AddContent(0, header)));
            builder.AddAttribute(2, "ContentTemplate", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a plain button inside a region. The optional style, title and text use fixed
        /// slots 2, 3 and 5 even when left out, so Blazor can line up frames between renders. The
        /// click handler is wrapped in an EventCallback with this component as receiver, so the
        /// component re-renders after the returned task finishes.
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, string cssClass, string style, Func<Task> onClick, string text = null, string title = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", cssClass);
            if (style != null)
            {
                builder.AddAttribute(2, "style", style);
            }
            if (title != null)
            {
                builder.AddAttribute(3, "title", title);
            }
            // The Create overload for MouseEventArgs accepts a parameterless Func<Task>, so
            // handlers do not get the mouse event data.
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, onClick));
            if (text != null)
            {
                builder.AddContent(5, text);
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders an SfTextBox in its own region. Placeholder, Width and Enabled are passed only
        /// when supplied. Value, ValueChanged and ValueExpression form the two-way binding, and the
        /// setter is wrapped in an EventCallback with this component as receiver, so each change
        /// re-renders the form.
        /// </summary>
        private void AddTextBox(RenderTreeBuilder builder, int sequence, string value, Action<string> valueChanged, Expression<Func<string>> valueExpression, bool? enabled = null, string width = null, string placeholder = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfTextBox>(0);
            if (placeholder != null)
            {
                builder.AddComponentParameter(1, "Placeholder", placeholder);
            }
            if (width != null)
            {
                builder.AddComponentParameter(2, "Width", width);
            }
            // Enabled is set only when a bool was passed. Leaving it null keeps the component's
            // own default.
            if (enabled.HasValue)
            {
                builder.AddComponentParameter(3, "Enabled", enabled.Value);
            }
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a string-valued SfDropDownList over items of any type, in its own region. The
        /// bound value is always a string whatever TItem is. Filtering, popup height and width are
        /// optional. keyValueFields maps the stored value to each item's Key and the shown text to
        /// its Value, so items then need members with those names.
        /// </summary>
        private void AddDropDownList<TItem>(RenderTreeBuilder builder, int sequence, IEnumerable<TItem> dataSource, string value, Action<string> valueChanged, Expression<Func<string>> valueExpression, string popupHeight = null, bool allowFiltering = false, bool keyValueFields = false, string width = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfDropDownList<string, TItem>>(0);
            builder.AddComponentParameter(1, "DataSource", dataSource);
            // AllowFiltering and FilterType are set as a pair, so every filterable list matches by
            // contains.
            if (allowFiltering)
            {
                builder.AddComponentParameter(2, "AllowFiltering", true);
                builder.AddComponentParameter(3, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
            }
            if (popupHeight != null)
            {
                builder.AddComponentParameter(4, "PopupHeight", popupHeight);
            }
            if (width != null)
            {
                builder.AddComponentParameter(5, "Width", width);
            }
            builder.AddComponentParameter(6, "Value", value);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.AddComponentParameter(8, "ValueExpression", valueExpression);
            // Without field settings, the component uses the items as they are, which fits plain
            // string lists.
            if (keyValueFields)
            {
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<DropDownListFieldSettings>(0);
                    content.AddComponentParameter(1, "Value", "Key");
                    content.AddComponentParameter(2, "Text", "Value");
                    content.CloseComponent();
                }));
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a filterable drop-down that acts as a picker, not a bound input. It has no Value
        /// or ValueChanged; onValueSelect reacts to a pick and onClosed runs when the popup closes.
        /// Items are mapped Key to value and Value to text, and the created instance is handed to
        /// captureReference.
        /// </summary>
        private void AddFieldPicker(RenderTreeBuilder builder, int sequence, IEnumerable<Item> dataSource, string placeholder, Action<SelectEventArgs<Item>> onValueSelect, Func<Syncfusion.Blazor.DropDowns.ClosedEventArgs, Task> onClosed, Action<SfDropDownList<string, Item>> captureReference)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfDropDownList<string, Item>>(0);
            builder.AddComponentParameter(1, "DataSource", dataSource);
            builder.AddComponentParameter(2, "AllowFiltering", true);
            builder.AddComponentParameter(3, "PopupHeight", "300px");
            builder.AddComponentParameter(4, "Placeholder", placeholder);
            builder.AddComponentParameter(5, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DropDownListFieldSettings>(0);
                content.AddComponentParameter(1, "Text", "Value");
                content.AddComponentParameter(2, "Value", "Key");
                content.CloseComponent();
                content.OpenComponent<DropDownListEvents<string, Item>>(3);
                content.AddComponentParameter(4, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<Item>>(this, onValueSelect));
                content.AddComponentParameter(5, "Closed", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ClosedEventArgs>(this, onClosed));
                content.CloseComponent();
            }));
            // Blazor requires component attributes to come directly after OpenComponent, so the
            // reference capture is added only after all parameters and ChildContent. The cast
            // matches the component type opened at 0.
            builder.AddComponentReferenceCapture(7, reference => captureReference((SfDropDownList<string, Item>)reference));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders an SfListBox with drag-and-drop reordering and multiple selection, in its own
        /// region. The selection is a string array bound through Value, ValueChanged and
        /// ValueExpression. keyValueFields adds Key and Value mapping, and captureReference
        /// receives the instance.
        /// </summary>
        private void AddListBox<TItem>(RenderTreeBuilder builder, int sequence, IEnumerable<TItem> dataSource, string height, string[] value, Action<string[]> valueChanged, Expression<Func<string[]>> valueExpression, bool keyValueFields, Action<SfListBox<string[], TItem>> captureReference)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfListBox<string[], TItem>>(0);
            builder.AddComponentParameter(1, "DataSource", dataSource);
            builder.AddComponentParameter(2, "Height", height);
            builder.AddComponentParameter(3, "AllowDragAndDrop", true);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string[]>(this, valueChanged));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            {
                // Field settings are added only for keyed lists. The selection settings keep slot
                // 3 either way, so the frames line up whether or not slots 0 to 2 are used.
                if (keyValueFields)
                {
                    content.OpenComponent<ListBoxFieldSettings>(0);
                    content.AddComponentParameter(1, "Text", "Value");
                    content.AddComponentParameter(2, "Value", "Key");
                    content.CloseComponent();
                }
                content.OpenComponent<ListBoxSelectionSettings>(3);
                content.AddComponentParameter(4, "Mode", Syncfusion.Blazor.DropDowns.SelectionMode.Multiple);
                content.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(8, reference => captureReference((SfListBox<string[], TItem>)reference));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a bool SfCheckBox in its own region with a text label. Checked, CheckedChanged
        /// and CheckedExpression form its two-way binding, and changes re-render this component.
        /// </summary>
        private void AddCheckBox(RenderTreeBuilder builder, int sequence, string label, bool value, Action<bool> valueChanged, Expression<Func<bool>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfCheckBox<bool>>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddComponentParameter(2, "Checked", value);
            builder.AddComponentParameter(3, "CheckedChanged", EventCallback.Factory.Create<bool>(this, valueChanged));
            builder.AddComponentParameter(4, "CheckedExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one SfRadioButton in its own region. Name groups it with the other buttons of
        /// the same name, and value is this button's own value. selected is the group's current
        /// value, so the button shows as checked when selected equals value. Picking it passes
        /// value to selectedChanged, which writes it to the bound member.
        /// </summary>
        private void AddRadioButton(RenderTreeBuilder builder, int sequence, string label, string name, string value, string selected, Action<string> selectedChanged, Expression<Func<string>> selectedExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfRadioButton<string>>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddComponentParameter(2, "Name", name);
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "Checked", selected);
            builder.AddComponentParameter(5, "CheckedChanged", EventCallback.Factory.Create<string>(this, selectedChanged));
            builder.AddComponentParameter(6, "CheckedExpression", selectedExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a non-nullable DateTime picker in its own region. Every picker uses the
        /// component's DateFormat for display, and the value is bound two-way.
        /// </summary>
        private void AddDateTimePicker(RenderTreeBuilder builder, int sequence, DateTime value, Action<DateTime> valueChanged, Expression<Func<DateTime>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfDateTimePicker<DateTime>>(0);
            builder.AddComponentParameter(1, "Format", DateFormat);
            builder.AddComponentParameter(2, "Value", value);
            builder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, valueChanged));
            builder.AddComponentParameter(4, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one filter row as three cells on the given grid row: a label, an option
        /// drop-down and a free-text value. Everything sits in a region, so the numbers inside run
        /// from 0 to 6 for each row. For row 3, the cells get styles starting "grid-row:3;
        /// grid-column:1", then "grid-column:2" and "grid-column:3".
        /// </summary>
        private void AddFilterRow<TItem>(RenderTreeBuilder builder, int sequence, int row, string label, IEnumerable<TItem> options, bool allowFiltering, bool keyValueFields,
            string filter, Action<string> filterChanged, Expression<Func<string>> filterExpression,
            string filterValue, Action<string> filterValueChanged, Expression<Func<string>> filterValueExpression)
        {
            builder.OpenRegion(sequence);
            // The label is placed inside raw markup, so any markup characters in it are read as
            // HTML.
            builder.AddMarkupContent(0, $"<div style=\"grid-row:{row}; grid-column:1;align-self:center;\">{label}</div>");
            OpenCell(builder, 1, $"grid-row:{row}; grid-column:2;");
            // The popup height is fixed at 300px. allowFiltering and keyValueFields are passed
            // through from the caller.
            AddDropDownList(builder, 3, options, filter, filterChanged, filterExpression, "300px", allowFiltering, keyValueFields);
            builder.CloseElement();
            OpenCell(builder, 4, $"grid-row:{row}; grid-column:3;");
            // The value box is a plain bound text box with no width, placeholder or enabled
            // override.
            AddTextBox(builder, 6, filterValue, filterValueChanged, filterValueExpression);
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
