/*
 * Builds the transport screen in code, binding toolbar, scanner, details and list to page-model
 * properties by name.
 */
using System;
using Xamarin.Forms;
using BELMEZA.Scan.LoadControl.PageModels;
using FreshMvvm;

namespace BELMEZA.Scan.LoadControl.Pages
{
	public partial class TransportPage : FreshBaseContentPage
	{
		private static Style GetStyle(string key)
		{
			// A missing key throws, and a resource that is not a Style fails the cast.
			return (Style)Application.Current.Resources[key];
		}

		private void InitializeComponent()
		{
			page = this;
			Title = rscMessages.loadControlPageHeader;

			var saveAllItem = new ToolbarItem { Text = rscMessages.TransportSaveAll, Order = ToolbarItemOrder.Secondary };
			saveAllItem.SetBinding(MenuItem.CommandProperty, new Binding("TransportSaveAll"));
			ToolbarItems.Add(saveAllItem);
			tlbAdd = saveAllItem;

			var removeAllItem = new ToolbarItem { Text = rscMessages.TransportRemoveAll, Order = ToolbarItemOrder.Secondary };
			removeAllItem.SetBinding(MenuItem.CommandProperty, new Binding("TransportRemoveAll"));
			ToolbarItems.Add(removeAllItem);

			var requeryItem = new ToolbarItem { Text = rscMessages.Requery, Order = ToolbarItemOrder.Secondary };
			requeryItem.SetBinding(MenuItem.CommandProperty, new Binding("TransportRequery"));
			ToolbarItems.Add(requeryItem);

			var unloadItem = new ToolbarItem { Text = rscMessages.UnloadTransport, Order = ToolbarItemOrder.Secondary };
			unloadItem.SetBinding(MenuItem.CommandProperty, new Binding("UnloadTransport"));
			ToolbarItems.Add(unloadItem);

			var documentsItem = new ToolbarItem { Text = rscMessages.ShowDocuments, Order = ToolbarItemOrder.Secondary };
			documentsItem.SetBinding(MenuItem.CommandProperty, new Binding("LoadDocuments"));
			ToolbarItems.Add(documentsItem);

			var mainStack = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Style = GetStyle("PrimaryStack"),
				VerticalOptions = LayoutOptions.Start
			};

			// Scanner row
			var scannerGrid = new Grid { Style = GetStyle("gridScanner") };

			var scannerEntry = new Entry
			{
				Style = GetStyle("ScannerEntry"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsEnabled = true
			};
			scannerEntry.SetBinding(Entry.TextProperty, new Binding("ScannerCode"));
			scannerEntry.SetBinding(Entry.PlaceholderProperty, new Binding("EntryBarCodePlaceholder"));
			scannerEntry.SetBinding(Entry.ReturnCommandProperty, new Binding("EntryCodeReturnCommand"));
			scannerGrid.Children.Add(scannerEntry, 0, 2, 0, 1);

			var infoButton = new ImageButton
			{
				Style = GetStyle("FullInfoButton"),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End
			};
			infoButton.SetBinding(ImageButton.CommandProperty, new Binding("ToggleInfoCommand"));
			scannerGrid.Children.Add(infoButton, 2, 0);

			mainStack.Children.Add(scannerGrid);

			// Selected transport info
			var infoFrame = new Frame { Style = GetStyle("frame5") };
			var infoStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0d };

			var codeLabel = new Label
			{
				Style = GetStyle("InfoText"),
				MaxLines = 2,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			codeLabel.SetBinding(Label.TextProperty, new Binding("SelectedTransport.Code") { TargetNullValue = rscMessages.MissingCode });
			infoStack.Children.Add(codeLabel);

			var infoGrid = new Grid
			{
				Style = GetStyle("gridInfo"),
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				}
			};
			infoGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("InfoVisible"));

			var transportNameLabel = new Label
			{
				Style = GetStyle("InfoText"),
				MaxLines = 2,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			transportNameLabel.SetBinding(Label.TextProperty, new Binding("SelectedTransport.TransportName"));
			infoGrid.Children.Add(transportNameLabel, 0, 2, 0, 1);

			var projectCaption = new Label
			{
				Text = rscMessages.FacContainerPage_lblProjectName,
				Style = GetStyle("LabelText"),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			infoGrid.Children.Add(projectCaption, 0, 1);

			var projectCodeLabel = new Label
			{
				Style = GetStyle("InfoText"),
				MaxLines = 2,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			projectCodeLabel.SetBinding(Label.TextProperty, new Binding("SelectedTransport.ProjectCode"));
			infoGrid.Children.Add(projectCodeLabel, 1, 1);

			var projectNameLabel = new Label
			{
				Style = GetStyle("InfoText"),
				MaxLines = 2,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			projectNameLabel.SetBinding(Label.TextProperty, new Binding("SelectedTransport.ProjectName"));
			infoGrid.Children.Add(projectNameLabel, 1, 2);

			var loadDateCaption = new Label
			{
				Text = rscMessages.TransportPage_dtLoad,
				Style = GetStyle("LabelText")
			};
			infoGrid.Children.Add(loadDateCaption, 0, 3);

			var loadDateLabel = new Label
			{
				Style = GetStyle("InfoText"),
				MaxLines = 2,
				HorizontalOptions = LayoutOptions.Start
			};
			loadDateLabel.SetBinding(Label.TextProperty, new Binding("SelectedTransport.SDtLoad"));
			infoGrid.Children.Add(loadDateLabel, 1, 3);

			var placeUnloadCaption = new Label
			{
				Text = rscMessages.TransportPage_lblPlaceUnload,
				Style = GetStyle("LabelText")
			};
			infoGrid.Children.Add(placeUnloadCaption, 0, 4);

			var placeUnloadLabel = new Label
			{
				Style = GetStyle("InfoText"),
				MaxLines = 2,
				HorizontalOptions = LayoutOptions.Start
			};
			placeUnloadLabel.SetBinding(Label.TextProperty, new Binding("SelectedTransport.PlaceUnload"));
			infoGrid.Children.Add(placeUnloadLabel, 1, 4);

			var countPackageCaption = new Label
			{
				Text = rscMessages.TransportPage_lblCountPackage,
				Style = GetStyle("LabelText")
			};
			infoGrid.Children.Add(countPackageCaption, 0, 5);

			var countPackageLabel = new Label
			{
				Style = GetStyle("InfoText"),
				MaxLines = 2,
				HorizontalOptions = LayoutOptions.Start
			};
			countPackageLabel.SetBinding(Label.TextProperty, new Binding("SelectedTransport.SCnt"));
			infoGrid.Children.Add(countPackageLabel, 1, 5);

			infoStack.Children.Add(infoGrid);
			infoFrame.Content = infoStack;
			mainStack.Children.Add(infoFrame);

			// Action buttons
			var actionsFrame = new Frame { BackgroundColor = Color.LightGray };
			var actionsStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.EndAndExpand
			};

			var removeLabel = new Label
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Style = GetStyle("LabelButtonText")
			};
			var removeSpan = new Span { Text = rscMessages.TransportRemove };
			var removeTap = new TapGestureRecognizer();
			removeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("TransportRemove"));
			removeSpan.GestureRecognizers.Add(removeTap);
			var removeText = new FormattedString();
			removeText.Spans.Add(removeSpan);
			removeLabel.FormattedText = removeText;
			actionsStack.Children.Add(removeLabel);

			var editLabel = new Label
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Style = GetStyle("LabelButtonText")
			};
			var editSpan = new Span { Text = rscMessages.TransportEdit };
			var editTap = new TapGestureRecognizer();
			editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("EditTransportCommand"));
			editSpan.GestureRecognizers.Add(editTap);
			var editText = new FormattedString();
			editText.Spans.Add(editSpan);
			editLabel.FormattedText = editText;
			actionsStack.Children.Add(editLabel);

			var saveLabel = new Label
			{
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Style = GetStyle("LabelButtonText")
			};
			var saveSpan = new Span { Text = rscMessages.TransportSave };
			var saveTap = new TapGestureRecognizer();
			saveTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("TransportSave"));
			saveSpan.GestureRecognizers.Add(saveTap);
			var saveText = new FormattedString();
			saveText.Spans.Add(saveSpan);
			saveLabel.FormattedText = saveText;
			actionsStack.Children.Add(saveLabel);

			actionsFrame.Content = actionsStack;
			mainStack.Children.Add(actionsFrame);

			// Transport list
			var listFrame = new Frame { Style = GetStyle("frame5") };
			var listStack = new StackLayout();

			var transportsList = new ListView
			{
				HasUnevenRows = true,
				RowHeight = 80
			};
			transportsList.SetBinding(ListView.ItemsSourceProperty, new Binding("Transports"));
			transportsList.SetBinding(ListView.HeaderProperty, new Binding("TransportsLoadedText"));
			transportsList.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedTransport", BindingMode.TwoWay));

			var transportTemplate = new DataTemplate();
			var transportItemTemplate = new TransportItemTemplate
			{
				parentValues = new object[] { transportTemplate, transportsList, listStack, listFrame, mainStack, this },
				root = this
			};
			((Xamarin.Forms.Internals.IDataTemplate)transportTemplate).LoadTemplate = transportItemTemplate.LoadDataTemplate;
			transportsList.ItemTemplate = transportTemplate;

			listStack.Children.Add(transportsList);
			listFrame.Content = listStack;
			mainStack.Children.Add(listFrame);

			Content = mainStack;
		}
	}
}
