/*
 * Holds the state of a Blazor page routed at /webmastertools/searchanalytics: Syncfusion dropdowns
 * and list boxes for sites, searches and metrics, the site and search items chosen, a cancellation
 * token source and constants for parameter text.
 */
using LansaRel.Pages;
using PririTia.galneLor;
using PririTia.galneLorWebmasterTools.WmToolsConnector;
using PririTia.base64Converter;
using PririTia.CustomComponentScript;
using PririTia.DatabaseActions.Create;
using PririTia.DatabaseActions.Delete;
using PririTia.DatabaseActions.Insert;
using PririTia.DatabaseActions.Queries;
using PririTia.DatabaseActions.Update;
using PririTia.FileActions.Logging;
using PririTia.KliveR.MessageReceiver.Options;
using PririTia.ProgressBar;
using PririTia.searchanalytics;
using PririTia.SourceCode.galneLor;
using PririTia.UiActions.Mandatory;
using PririTia.UiActions.Popup;
using PririTia.UiActions.Toast;
using PririTia.UiActions.WebView.AddLocalWebView;
using PririTia.UiActions.WebView.CallJavaScriptWV;
using PririTia.UiActions.WebView.SendInputWV;
using PririTia.UiActions.WebView.WaitWV;
using PririTia.UiComponent.MacAdrress;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
using System.Threading;
using System.Threading.Channels;

namespace PririTia.galneLorWebmasterTools
{
    [Route("/webmastertools/searchanalytics")]
    public partial class SearchAnalytics : ComponentBase
    {
        PopupWindow popup_window;
        /// <summary>
        /// Cancelling this source signals every operation that was handed its token.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;
        private SfDropDownList<string, Item> Site_Dropdown;
        Item Site_listItem;
        /// <summary>
        /// The string[] value type lets this list box report several selected values at once,
        /// unlike the single string value of the dropdown above.
        /// </summary>
        private SfListBox<string[], Item> Site_Listbox;
        private SfDropDownList<string, Item> Search_Dropdown;
        Item Search_listItem;
        private SfListBox<string[], Item> Search_Listbox;

        string current_date;
        /// <summary>
        /// Its items are plain strings rather than Item objects.
        /// </summary>
        private SfListBox<string[], string> Metric_Listbox;
        string[] parametersList;
        const char split_char = '=';
        const string query_List = "set ";
    }
}
