/*
 * Handles two UI events on the search analytics component: choosing an account, which loads that
 * account's webmaster properties, and a fields command that removes the selected dimensions or
 * metrics. Both handlers follow the same pattern. They set a busy status and render it, then do
 * the work inside an OperationScope tied to the popup's cancellation source. Errors are reported
 * through StatusText. Finally they clear IsBusy and re-render, rethrowing any exception that
 * escaped.
 */
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
using System.Runtime.ExceptionServices;

namespace PririTia.alleLix;

public partial class SearchAnalytics : ComponentBase
{
   private async Task OnAccountSelect(SelectEventArgs<string> args)
   {
      if (args == null) return;
      this.StatusText = description;
      this.IsBusy = true;
      await this.InvokeAsync(this.StateHasChanged);
      // The short delay gives the renderer a chance to show the busy state before the work starts.
      await Task.Delay(50);
      Exception? exception = null;
      try
      {
         try
         {
            // The scope's LinkedSource is what the load receives, so cancelling the popup's source
            // can stop the load; the scope is disposed when the block ends.
            using (OperationScope scope = new OperationScope(this.popupWindow.CancellationSource))
            {
               string? account = args.ItemData;
               this.selectedAccount = account;
               this._selectedAccountEntry = account;
               this._accountValue = null;
               // _selectedAccountEntry keeps the raw item, while selectedAccount drops one leading
               // '*', so "*site" becomes "site" before properties are loaded.
               if (this.selectedAccount.StartsWith('*')) this.selectedAccount = this.selectedAccount.Substring(1);
               await this.LoadWebmasterProperties(scope.LinkedSource);
            }
         }
         catch (Exception ex) { if (this.StatusText != null) this.StatusText=aeCore.AeExceptionPrefix + ex?.Message;}
      }
      catch (Exception ex) { exception = ex; }
      // Component state is only reset after this optional await, which runs when AirEnabled is
      // off.
      if (!aeCore.AirEnabled) await aeCore.AeSyncContext; 
      this.IsBusy = false;
      this.StateHasChanged();
      if (exception != null)
      {
         // ExceptionDispatchInfo rethrows with the original stack trace, and only after IsBusy is
         // cleared, so the UI is not left stuck busy.
         ExceptionDispatchInfo.Capture(exception).Throw();
         return;
      }
   }

   private async Task FieldsClick(object tag)
   {
      // Clicks that arrive while another operation is running are ignored.
      if (this.IsBusy) return;
      this.StatusText = description;
      this.IsBusy = true;
      await this.InvokeAsync(this.StateHasChanged);
      await Task.Delay(50);
      if (!aeCore.AirEnabled) await aeCore.AeSyncContext; 
      Exception? exception = null;
      try
      {
         try
         {
            using (OperationScope scope = new OperationScope(this.popupWindow.CancellationSource))
            {
               // The tag is compared against one string table entry for dimensions and another for
               // metrics; any other tag does nothing.
               if (tag.Equals(aeCore.AeStrings[1655]))
               {
                  if (this.SelectedDimensions != null)
                  {
                     // The selected keys are copied, so changing the list box afterwards cannot
                     // alter the set being matched.
                     List<string> keysToRemove = new List<string>(this.SelectedDimensions);
                     if (keysToRemove.Count>0)
                     {
                     IEnumerable<Item>? dataList = this.dimensionListBox.GetDataList();
                     List<Item> items = new List<Item>();
                     if (dataList != null) { items = new List<Item>(dataList); }
                     List<Item> itemsToRemove = new List<Item>();
                     foreach (Item item in items)
                     {
                        // For example, with selected keys {a, b} and list items a and c, only item
                        // a is queued for removal.
                        if (keysToRemove.Contains(item.Key)) itemsToRemove.Add(item);
                     }
                     if (itemsToRemove.Count > 0)
                     {
                        await this.dimensionListBox.RemoveItemAsync(itemsToRemove);
                        // After removal, Dimensions is repopulated from a fresh query; if that
                        // query returns null, the old contents are kept.
                        IEnumerable<Item>? refreshed =  await this.GetDimensionItemsAsync();
                        if (refreshed != null)
                        {
                           this.Dimensions.Clear();
                           foreach (Item item in refreshed)
                           {
                              this.Dimensions.Add(item);
                           }
                        }
                     }
                     // Sort columns are rebuilt whenever the selection is non-empty, even if no
                     // list item matched.
                     await this.RebuildSortColumns();
                     }
                  }
               }else if (tag.Equals(aeCore.AeStrings[1656]))
               {
                  if (this.SelectedMetrics != null)
                  {
                     // The metric branch mirrors the dimension branch, using metricListBox,
                     // GetMetricItemsAsync and Metrics.
                     List<string> keysToRemove = new List<string>(this.SelectedMetrics);
                     if (keysToRemove.Count>0)
                     {
                     IEnumerable<Item>? dataList = this.metricListBox.GetDataList();
                     List<Item> items = new List<Item>();
                     if (dataList != null) { items = new List<Item>(dataList); }
                     List<Item> itemsToRemove = new List<Item>();
                     foreach (Item item in items)
                     {
                        if (keysToRemove.Contains(item.Key)) itemsToRemove.Add(item);
                     }
                     if (itemsToRemove.Count > 0)
                     {
                        await this.metricListBox.RemoveItemAsync(itemsToRemove);
                        IEnumerable<Item>? refreshed =  await this.GetMetricItemsAsync();
                        if (refreshed != null)
                        {
                           this.Metrics.Clear();
                           foreach (Item item in refreshed)
                           {
                              this.Metrics.Add(item);
                           }
                        }
                     }
                     await this.RebuildSortColumns();
                     }
                  }
               }
            }
         }
         catch (Exception ex) { if (this.StatusText != null) this.StatusText=aeCore.AeExceptionPrefix + ex?.Message;}
      }
      catch (Exception ex) { exception = ex; }
      if (!aeCore.AirEnabled) await aeCore.AeSyncContext; 
      this.IsBusy = false;
      this.StateHasChanged();
      if (exception != null)
      {
         ExceptionDispatchInfo.Capture(exception).Throw();
         return;
      }
   }
}
