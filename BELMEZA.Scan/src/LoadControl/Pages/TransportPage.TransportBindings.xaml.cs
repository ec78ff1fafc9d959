/*
 * Sets up a transport page. The constructor stores the page type and transport, loads the XAML
 * layout, attaches bindings to the transport section's controls in code, then builds a
 * TransportPageModel from the same two arguments and sets it as the page's binding context.
 */
using System;
using FreshMvvm;
using BELMEZA.Scan.Classes;
using System.Runtime.ExceptionServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BELMEZA.Scan.LoadControl.Models;
using BELMEZA.Scan.LoadControl.ViewModels;

namespace BELMEZA.Scan.LoadControl.Pages
{
	public partial class TransportPage : FreshBaseContentPage     
	{
        #region Vars

        private PagesEnum Type;
        private Transport TransportSave;
        private TransportPageModel ViewModel = null;

        #endregion

        #region Constructors

        public TransportPage(PagesEnum type, Transport document)
        {
            Type = type;
            TransportSave = document;

            // This must run before ApplyTransportBindings, because it creates the named controls
            // that method uses.
            InitializeComponent();
            ApplyTransportBindings();

            ViewModel = new TransportPageModel(type, document);
            BindingContext = ViewModel;
        }

        #endregion

        #region Layout

        private void ApplyTransportBindings()
        {
            // Controls of the transport section take a Transport as binding context.
            ButtonSave.SetBinding(Button.CommandParameterProperty, new Binding("."));
            // The "." path passes the whole binding context object, not one of its properties, as
            // the command parameter for both buttons.
            ButtonItems.SetBinding(Button.CommandParameterProperty, new Binding("."));

            // TwoWay entries write user edits back into the bound Transport properties. Labels use
            // OneWay because they only display values.
            EntryCode.SetBinding(Entry.TextProperty, new Binding(nameof(Transport.Code), BindingMode.TwoWay));
            LabelItemsModified.SetBinding(IsVisibleProperty, new Binding(nameof(Transport.ItemsModified), BindingMode.OneWay));
            EntryTransportName.SetBinding(Entry.TextProperty, new Binding(nameof(Transport.TransportName), BindingMode.TwoWay));
            LabelDtLoad.SetBinding(Label.TextProperty, new Binding(nameof(Transport.SDtLoad), BindingMode.OneWay));
            EntryPlaceUnload.SetBinding(Entry.TextProperty, new Binding(nameof(Transport.PlaceUnload), BindingMode.TwoWay));
        }

        #endregion

        #region Event

        #endregion

    }
}
