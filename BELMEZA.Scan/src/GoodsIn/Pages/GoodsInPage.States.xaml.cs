/*
 * Exposes state of the bound GoodsInPageModel to the page as (value, valid) pairs. Both helpers
 * require BindingContext to be a GoodsInPageModel and a guard object to be non-null before they
 * read or write.
 */
using System;
using BELMEZA.Scan.GoodsIn.PageModels;
using BELMEZA.Scan.GoodsIn.Models;
using BELMEZA.Scan.Picking.Models;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace BELMEZA.Scan.GoodsIn.Pages
{
    public partial class GoodsInPage : FreshMvvm.FreshBaseContentPage
    {
        /// <summary>
        /// The guard delegate is only null-tested, so the value delegate may safely dereference it.
        /// </summary>
        private (T Value, bool Valid) GetStateValueValid<T>(Func<GoodsInPageModel, object> getObjectState, Func<GoodsInPageModel, T> getRealValue)
        {
            if (BindingContext is GoodsInPageModel vm)
            {
                if (getObjectState(vm) is object obj)
                {
                    return (getRealValue(vm), true);
                }
            }
            // Yields (default(T), false), e.g. (null, false) for a string.
            return default((T, bool));
        }

        /// <summary>
        /// Without a view model or guard object the write is silently dropped.
        /// </summary>
        private void SetStateValue<T>(Func<GoodsInPageModel, object> getObjectState, Action<GoodsInPageModel, T> setObjectValue, T value)
        {
            if (BindingContext is GoodsInPageModel vm)
            {
                if (getObjectState(vm) is object obj)
                {
                    setObjectValue(vm, value);
                }
            }
        }

        private (bool Visible, bool Valid) InfoCorrectFrameState =>
            GetStateValueValid(vm => vm.SelectedPurchaseDocument, vm => vm.SelectedPurchaseDocument.HasOrderCategory);

        private (bool Visible, bool Valid) RefereeNameEntryState =>
            GetStateValueValid(vm => vm.SelectedPurchaseDocument, vm => vm.SelectedPurchaseDocument.HasRefereeName);

        private (string Value, bool Valid) RefereeName
        {
            get => GetStateValueValid(vm => vm.SelectedPurchaseDocument, vm => vm.SelectedPurchaseDocument.RefereeName);
            // Only value.Value is written; the assigned Valid flag is ignored.
            set => SetStateValue(vm => vm.SelectedPurchaseDocument, (vm, val) => vm.SelectedPurchaseDocument.RefereeName = val, value.Value);
        }

        private (bool Enabled, bool Valid) ReferenceEntryState =>
            GetStateValueValid(vm => vm.SelectedPurchaseDocument, vm => vm.SelectedPurchaseDocument.HasRefereeName);

        /// <summary>
        /// The first element, named Valid, holds SelectedProject.Valid; the second, named Result,
        /// is the guard flag.
        /// </summary>
        private (bool Valid, bool Result) ProjectState =>
            GetStateValueValid(vm => vm.SelectedProject, vm => vm.SelectedProject.Valid);

        /// <summary>
        /// The guard is the view model itself, so Valid is true whenever BindingContext is a
        /// GoodsInPageModel.
        /// </summary>
        private (IAsyncCommand Command, bool Valid) EntriesState =>
            GetStateValueValid(vm => vm, vm => vm.StartBlackBoxPageCommand);
    }
}
