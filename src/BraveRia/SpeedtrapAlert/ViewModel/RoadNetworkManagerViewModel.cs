/*
 * Keeps an observable list of road-network file view models matching the children of its
 * ModelDataContext, and hands its DisplayFormat to each new item. Whole-list codes build a fresh
 * collection from the model's children. Add and remove codes create or drop one item, matched by
 * reference equality of the data context.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using BraveRia.Mvvm;
using BraveRia.SpeedtrapAlert.RoadNetwork;

namespace BraveRia.SpeedtrapAlert.ViewModel
{
   public class RoadNetworkManagerViewModel : ViewModelBase, IViewModel
   {
      public ObservableCollection<RoadNetworkFileViewModel> Items { get; set; }
      /// <summary>
      /// Copied into each item only when the item is created, so a later change does not reach
      /// existing items.
      /// </summary>
      public RoadNetworkFileDisplayFormat DisplayFormat { get; set; }
      public RoadNetworkFileViewModel this[int i]
      {
         // Items is null before the first initial value or collection change, so the indexer and
         // ItemsCount throw until then.
         get => Items[i];
      }
      public int ItemsCount
      {
         get => Items.Count;
      }
      public override void OnDataContextChange(int changedValues, IModelDataContext value)
      {
         if (changedValues == ModelPropertyChanged.CONTEXT_INITIAL_VALUE || changedValues == ModelPropertyChanged.CHILDREN_COLLECTION_CHANGED)
         {
            RoadNetworkFileViewModel vm;

            // Replaces the collection instead of clearing it. The auto-property setter raises no
            // notification, and the old item view models keep their data contexts.
            Items = new ObservableCollection<RoadNetworkFileViewModel>();
            (DataContext as ModelDataContext).IterateChildren(delegate (IModelDataContext ch)
            {
               vm = new RoadNetworkFileViewModel
               {
                  DisplayFormat = DisplayFormat,
               };
               vm.DataContext = ch;
               Items.Add(vm);
            });
         }
         else if (changedValues == ModelPropertyChanged.CHILDREN_ITEM_ADDED)
         {
            RoadNetworkFileViewModel vm = new RoadNetworkFileViewModel
            {
               DisplayFormat = DisplayFormat,
            }; 
            
            vm.DataContext = value;
            Items.Add(vm);
         }
         else if (changedValues == ModelPropertyChanged.CHILDREN_ITEM_REMOVED)
         {
            // Takes the first item bound to the removed model; no match means no change.
            RoadNetworkFileViewModel vm = Items.FirstOrDefault(item => item.DataContext == value);

            if (vm != null)
            {
               vm.DataContext = null;
               Items.Remove(vm); // modifykaty collection!
            }
         }
      }
      /// <summary>
      /// Clears the first matching item's data context but keeps it in Items.
      /// </summary>
      public void UnbindContext(IModelDataContext context)
      {
         RoadNetworkFileViewModel vm = Items.FirstOrDefault(item => item.DataContext == context);

         if (vm != null)
         {
            vm.DataContext = null;
         }
      }
   }

   
}
