namespace PririTia
{
    #region usings
    using Microsoft.AspNetCore.Components;
    using Syncfusion.Blazor.DropDowns;
    #endregion

    /// <summary>
    /// Quick Functions Page Code Behind.
    /// </summary>
    public partial class QuickFunctions : ComponentBase
    {
        #region Private functionGui Parameters
        /// <summary>
        /// Popup window for the Quick Functions page.
        /// </summary>
        private PopupWindow functionGui = null;

        /// <summary>
        /// Main table of executed variables.
        /// </summary>
        private aeTable outputTable = null;

        /// <summary>
        /// Filter text for the Quick Functions page.
        /// </summary>
        private string filterFunction = null;

        /// <summary>
        /// If dynamic refresh is enabled.
        /// </summary>
        protected bool AutoRefresh = false;

        /// <summary>
        /// Categories Quick Functions list box.
        /// </summary>
        private SfListBox<string[], string> functionCategories = null;

        /// <summary>
        /// Sub Categories Quick Functions list box.
        /// </summary>
        private SfListBox<string[], string> functionSubCategories = null;

        /// <summary>
        /// Names Quick Functions list box.
        /// </summary>
        private SfListBox<string[], string> functionNames = null;

        /// <summary>
        /// Implementation Quick Functions list box.
        /// </summary>
        private SfListBox<string[], string> functionImplementations = null;
        #endregion
    }
}
