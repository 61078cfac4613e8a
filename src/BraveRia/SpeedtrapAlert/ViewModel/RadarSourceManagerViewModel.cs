/*
 * Keeps an observable list of radar source view models in step with a radar source manager model,
 * driven by the change codes that arrive in OnDataContextChange. A whole-list code rebuilds every
 * item from the manager's sources, while add and remove codes create or drop one item, matched to
 * the model by reference equality of its data context. UnbindContext detaches a matching item from
 * its model but leaves it in the list.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using BraveRia.Mvvm;
using BraveRia.SpeedtrapAlert.App;
using BraveRia.SpeedtrapAlert.RadarSources;
using BraveRia.SpeedtrapAlert.RadarSources.Manager;

namespace BraveRia.SpeedtrapAlert.ViewModel
{
   public class RadarSourceManagerViewModel : ViewModelBase, IViewModel
   {
      public ObservableCollection<RadarSourceViewModel> Items { get; set; }
      /// <summary>
      /// Items stays null until the first initial value or collection change, so reading the
      /// indexer or NumSources before then throws.
      /// </summary>
      public RadarSourceViewModel this[int i]
      {
         get => Items [i];
      }
      public int NumSources
      {
         get => Items.Count;
      }
      public override void OnDataContextChange(int changedValues, IModelDataContext value)
      {
         // An initial value or a whole collection change empties the list and refills it from the
         // manager, so any existing item view models are replaced, not updated. The list itself
         // stays, as the view holds it.
         if (changedValues == ModelPropertyChanged.CONTEXT_INITIAL_VALUE || changedValues == ModelPropertyChanged.CHILDREN_COLLECTION_CHANGED)
         {
            RadarSourceViewModel vm;

            // DataContext must be a RadarSourcesManager here; any other type leaves mgr null and
            // the iteration call throws.
            RadarSourcesManager mgr = DataContext as RadarSourcesManager;
            if (Items == null)
               Items = new ObservableCollection<RadarSourceViewModel>();
            else
               Items.Clear();
            mgr.IterateSources(delegate (RadarSource src)
            {
               vm = new RadarSourceViewModel();
               vm.DataContext = src;
               Items.Add(vm);
            });
         }
         else if (changedValues == ModelPropertyChanged.CHILDREN_ITEM_ADDED) // add DB
         {
            // Items must already exist, so an add code can only be handled after an initial value
            // has built the list.
            RadarSourceViewModel vm = new RadarSourceViewModel();

            vm.DataContext = value;
            Items.Add(vm);
         }
         else if (changedValues == ModelPropertyChanged.CHILDREN_ITEM_REMOVED) // remove DB
         {
            // Only the first item whose data context is the removed model is taken; if none
            // matches, the call does nothing.
            RadarSourceViewModel vm = Items.FirstOrDefault(item => item.DataContext == value);

            if (vm != null)
            {
               vm.DataContext = null;
               Items.Remove(vm); // modifykaty collection!
            }
         }
      }
      /// <summary>
      /// Finds the first item bound to the given model and clears its data context, but unlike a
      /// removal it stays in Items.
      /// </summary>
      public void UnbindContext(IModelDataContext context)
      {
         RadarSourceViewModel vm = Items.FirstOrDefault(item => item.DataContext == context);

         if (vm != null)
         {
            vm.DataContext = null;
         }
      }
   }

   
}
