using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
using System.Runtime.ExceptionServices;

namespace PririTia.alleLix;

public partial class SearchAnalytics : ComponentBase
{
   private Task OnAccountSelect(SelectEventArgs<string> args) => OnFilterSelected(args);
   private async Task OnFilterSelected(SelectEventArgs<string> args)
   {
      if (args == null) return;
      this.statusMessage = description;
      this.IsBusy = true;
      await this.InvokeAsync(this.StateHasChanged);
      await Task.Delay(50);
      object? exception = null;
      try
      {
         try
         {
            using (OperationScope filterDb = new OperationScope(this.aeConnWebmasterTools.CancellationSource))
            {
               string? xqFilterTag = args.ItemData;
               this.selectedFilterName = xqFilterTag;
               this.soGroupBy = xqFilterTag;
               this.selectedFilterResult = null;
               if (this.selectedFilterName.StartsWith('*')) this.selectedFilterName = this.selectedFilterName.Substring(1);
               await this.doDatabaseFilter(filterDb.LinkedSource);
            }
         }
         catch (Exception ex) { if (this.statusMessage != null) this.statusMessage="!Exception "+ex?.Message;}
      }
      catch (Exception ex) { exception = ex; }
      if (!aeCore.AirEnabled) await aeCore.AeSyncContext; 
      this.IsBusy = false;
      this.StateHasChanged();
      if (exception != null)
      {
         ExceptionDispatchInfo.Capture(exception as Exception ?? new Exception()).Throw();
         return;
      }
   }

   private Task FieldsClick(object tag) => RemoveUnselectedItems(tag);
   private async Task RemoveUnselectedItems(object tag)
   {
      if (this.IsBusy) return;
      this.statusMessage = description;
      this.IsBusy = true;
      await this.InvokeAsync(this.StateHasChanged);
      await Task.Delay(50);
      if (!aeCore.AirEnabled) await aeCore.AeSyncContext; 
      object? exception = null;
      try
      {
         try
         {
            using (OperationScope filterDb = new OperationScope(this.aeConnWebmasterTools.CancellationSource))
            {
               if (tag.Equals(aeCore.AeStrings[1655]))
               {
                  if (this.unselectedFilters != null)
                  {
                     List<string> unselectedItemToRemove = (new List<string>(this.unselectedFilters));
                     if (unselectedItemToRemove.Count>0)
                     {
                     IEnumerable<Item>? _resultsSelectedItems = this.resultsSelectable.GetDataList();
                     List<Item> _resultsItems = new List<Item>();
                     if (_resultsSelectedItems != null) { _resultsItems = (new List<Item>(_resultsSelectedItems)); }
                     List<Item> resultsItemsToDelete = new List<Item>();
                     foreach (Item item in _resultsItems)
                     {
                        if (unselectedItemToRemove.Contains(item.Key)) resultsItemsToDelete.Add(item);
                     }
                     if (resultsItemsToDelete.Count > 0)
                     {
                        await this.resultsSelectable.RemoveItemAsync(resultsItemsToDelete);
                        IEnumerable<Item>? _updatedResultsFilters =  await this.getDbContextFilters();
                        if (_updatedResultsFilters != null)
                        {
                           this.resultsFilters.Clear();
                           foreach (Item item in _updatedResultsFilters)
                           {
                              this.resultsFilters.Add(item);
                           }
                        }
                     }
                     await this.RefreshResults();
                     }
                  }
               }else if (tag.Equals(aeCore.AeStrings[1656]))
               {
                  if (this.unselectedSaved != null)
                  {
                     List<string> unselectedItemToRemove = (new List<string>(this.unselectedSaved));
                     if (unselectedItemToRemove.Count>0)
                     {
                     IEnumerable<Item>? _resultsSelectedItems = this.resultsSelectableSaved.GetDataList();
                     List<Item> _resultsItems = new List<Item>();
                     if (_resultsSelectedItems != null) { _resultsItems = (new List<Item>(_resultsSelectedItems)); }
                     List<Item> resultsItemsToDelete = new List<Item>();
                     foreach (Item item in _resultsItems)
                     {
                        if (unselectedItemToRemove.Contains(item.Key)) resultsItemsToDelete.Add(item);
                     }
                     if (resultsItemsToDelete.Count > 0)
                     {
                        await this.resultsSelectableSaved.RemoveItemAsync(resultsItemsToDelete);
                        IEnumerable<Item>? _updatedResultsSaved =  await this.getDbContextSaved();
                        if (_updatedResultsSaved != null)
                        {
                           this.resultsSaved.Clear();
                           foreach (Item item in _updatedResultsSaved)
                           {
                              this.resultsSaved.Add(item);
                           }
                        }
                     }
                     await this.RefreshResults();
                     }
                  }
               }
            }
         }
         catch (Exception ex) { if (this.statusMessage != null) this.statusMessage="!Exception "+ex?.Message;}
      }
      catch (Exception ex) { exception = ex; }
      if (!aeCore.AirEnabled) await aeCore.AeSyncContext; 
      this.IsBusy = false;
      this.StateHasChanged();
      if (exception != null)
      {
         ExceptionDispatchInfo.Capture(exception as Exception ?? new Exception()).Throw();
         return;
      }
   }
}
