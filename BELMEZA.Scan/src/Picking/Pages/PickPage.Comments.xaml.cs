/*
 * Opens the floating comments panel when the comment text view is tapped once, and when that
 * panel's disappearing animation ends, copies the typed text into the page model's approver
 * comment and passes it to SetCommentsAsync.
 */
using System;
using FreshMvvm;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BELMEZA.Scan.Picking.Models;
using BELMEZA.Scan.Picking.PageModels;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using ZXing.Net.Mobile.Forms;
using BELMEZA.Scan.Utilities;

namespace BELMEZA.Scan.Picking.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickPage : FreshBaseContentPage
    {
        public PickPage()
        {
            InitializeComponent();
            // Subscribing must follow InitializeComponent, because mcComments only exists once the
            // XAML has been loaded.
            mcComments.SingleTapped += calliaKeyboardIssue_SingleTapped;
        }

        private async void calliaKeyboardIssue_SingleTapped(Callia.CalliaView sender, EventArgs e)
        {
            await float_comments.ShowAsync();
        }

        private async void AddCommentsFloat_DisappearingAnimationEnded(object sender, EventArgs e)
        {
            // The cast requires the binding context to be a PickPageModel; any other type throws
            // here.
            BELMEZA.Scan.Picking.PageModels.PickPageModel pickPageModel = (BELMEZA.Scan.Picking.PageModels.PickPageModel)BindingContext;
            pickPageModel.ApproverComment = mcComments.Text;
           
                await pickPageModel.SetCommentsAsync(pickPageModel.ApproverComment);
          

        }
    }
}
