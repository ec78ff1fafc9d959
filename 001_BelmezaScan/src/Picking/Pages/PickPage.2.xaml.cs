using System;
using BELMEZA.Scan.LoadControl.Models;
using BELMEZA.Scan.Picking.Models;
using BELMEZA.Scan.Picking.PageModels;
using BELMEZA.Scan.Picking.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using BELMEZA.Scan.Shared;
using Rg.Plugins.Popup.Services;
using BELMEZA.Scan.Picking.Controls;
using FreshIOC;
using Rg.Plugins.Popup.Pages;
using FreshMvvm;
using BELMEZA.Scan.Picking.Stores;

namespace BELMEZA.Scan.Picking.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Picking\\Pages\\PickPage.xaml")]
    public partial class PickPage : FreshBaseContentPage
    {
        PickPageModel model;
        bool hasAppearedA;

        public PickPage()
        {
            InitializeComponent();

            // The binding context must already be a PickPageModel when InitializeComponent
            // returns; otherwise setting model.Page fails.
            model = BindingContext as PickPageModel;
            model.Page = this;
        }

        /// <summary>
        /// async void: InitAsync runs each time the page appears, not only the first time, and an
        /// exception from it escapes to the synchronization context.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await model.InitAsync();
        }

        /// <summary>
        /// Back first closes an open load or select-material panel. While Control is visible but
        /// neither of these is open, back is swallowed and does nothing, so the page can only be
        /// left once Control is hidden.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (ControlStore.IsOpened<LoadTransportControlView>(Control))
            {
                ControlStore.HideControl<LoadTransportControlView>(Control);
                return true;
            }
            if (ControlStore.IsOpened<SelectMaterialControlView2>(Control))
            {
                ControlStore.HideControl<SelectMaterialControlView2>(Control);
                return true;
            }
            if (Control.IsVisible)
            {
                return true;
            }
            return base.OnBackButtonPressed();
        }

        void OnCloseLoadControlCommand(object sender, EventArgs e)
        {
            ControlStore.HideControl<LoadTransportControlView>(Control);
        }

        void OnCloseSelectMaterialControlCommand(object sender, EventArgs e)
        {
            ControlStore.HideControl<SelectMaterialControlView2>(Control);
        }

        #region Control StackView - Transport

        /// <summary>
        /// The panel is shown before the model check, so it opens even when no transport is
        /// selected; only the scan mode change depends on a selected transport.
        /// </summary>
        void OnSelectTransportCommand(object sender, EventArgs e)
        {
            // Если форма открыта, то вид формы анимируется
            ControlStore.ShowControl<LoadTransportControlView>(Control);

            // Установка режима Внешнего считывания кода для формы
            var (model, isTransport) = Control.OptionalBindingContext<PickPageModel>();
            // The second tuple value tells whether Control's binding context is a PickPageModel;
            // the scan type is switched only when a transport is selected.
            if (isTransport == false || model.SelectedTransport == null)
                return;


            model.ScanType = model.SelectTransportScanType;
        }

        /// <summary>
        /// Ignores empty or whitespace codes; an invalid code clears the scan field, plays the
        /// error sound and shows or shakes the transport panel.
        /// </summary>
        async void OnTransportCodeCompleted(object sender, EventArgs e)
        {
            if (sender == null)
                return;

            // This local model hides the field of the same name and is read from Control's binding
            // context, not from the page's own binding context.
            var (model, hasModel) = Control.OptionalBindingContext<PickPageModel>();
            if (hasModel == false || model.SelectedTransport == null)
                return;

            string code = model.SelectedTransport.Code;

            // Если код пустой, то игнорируем действие
            if (string.IsNullOrWhiteSpace(code))
                return;

            // Валидация кода
            model.SelectedTransport?.Validate(model.IsScanInternal);
            // Valid is compared with true, so it may also be null; any value other than true takes
            // the error branch.
            if (model.SelectedTransport.Valid == true)
            {
                bool isCorrect = await model.TryLoadTransportAsync(model.SelectedTransport);

                if (isCorrect)
                {
                    // The scan field is cleared only when the select-transport scan mode is
                    // active; in other modes the loaded code stays in the field.
                    if (model.ScanType == model.SelectTransportScanType)
                    {
                        await model.ClearScanCodeAsync();
                    }

                    ControlStore.ShowControl<LoadTransportControlView>(Control);
                }
            }
            else
            {
                await model.ClearScanCodeAsync();


                // Звуковой сигнал при неправильном считывании
                DependencyService.Get<ISystemService>().PlayMedia(SystemSound.ErrorSignal);

                // Если первый раз запускаем форму, то выводим штрихкод в исходном состянии, а дальше анимируем форму с 
                // изменением фона и номера ТС.
                if (hasAppearedA == false)
                {
                    hasAppearedA = true;
                    ControlStore.ShowControl<LoadTransportControlView>(Control);
                }
                else
                {
                    // Awaited so the error animation finishes before the handler returns; the scan
                    // field has already been cleared.
                    await ControlStore.RepeatAnimationErrorAsync<LoadTransportControlView>(Control);
                }
            }
        }

        void OnRemoveTransportCommand(object sender, EventArgs e)
        {
            var(pageModel, hasPageModel) = Control.OptionalBindingContext<PickPageModel>();
            // The removal runs on the main thread as a separate call; this handler returns before
            // the removal finishes.
            Device.BeginInvokeOnMainThread(async () => await pageModel.RemoveSelectedTransportAsync());
        }

        #endregion

        #region Control StackView - Collo

        private void OnSelectColloCommand(object sender, EventArgs e)
        {
            // Если форма открыта, то вид формы анимируется
            ControlStore.ShowControl<LoadColloControlView>(Control);

            var(model, isModel) = Control.OptionalBindingContext<PickPageModel>();
            if (isModel == false || model.SelectedCollo == null)
                return;


            model.ScanType = model.SelectColloScanType;
        }

        /// <summary>
        /// Unlike the transport handler, the scan field is not cleared after a successful load,
        /// whatever the scan mode.
        /// </summary>
        async void OnColloCodeCompleted(object sender, EventArgs e)
        {
            if (sender == null)
                return;

            // The ?. on the next line makes a missing model or collo behave like an empty code, so
            // the handler simply returns.
            var(pageModel, hasModel) = Control.OptionalBindingContext<PickPageModel>();

            // Получаем код, если код пустой, то игнорируем действие
            string code = pageModel?.SelectedCollo?.Code;
            if (string.IsNullOrWhiteSpace(code))
                return;

            // Изменяем текущее положение штриха. Убираем вертикальное ограничение.
            // Нужно, если Пользователь отредактировал код в ручную и позиция штриха сместилась (ERP-934).
            if (ControlStore.IsControl<LoadColloControlView>(Control, out var controlLoadCollo))
            {
                controlLoadCollo.SetDefaultScanDirection();
            }

            // Валидация кода
            pageModel.SelectedCollo.Validate(pageModel.IsScanInternal);

            if (pageModel.SelectedCollo.Valid == true)
            {
                bool isCorrect = await pageModel.TryLoadCollaAsync(pageModel.SelectedCollo);

                if (isCorrect == true)
                {
                    ControlStore.ShowControl<LoadColloControlView>(Control);
                }
            }
            else
            {
                await pageModel.ClearScanCodeAsync();

                // Звуковой сигнал при неправильном считывании
                DependencyService.Get<ISystemService>().PlayMedia(SystemSound.ErrorSignal);

                // Если первый раз запускаем форму, то выводим штрихкод в исходном состянии, а дальше анимируем форму.
                if (hasAppearedA == false)
                {
                    hasAppearedA = true;
                    ControlStore.ShowControl<LoadColloControlView>(Control);
                }
                else
                {
                    await ControlStore.RepeatAnimationErrorAsync<LoadColloControlView>(Control);
                }
            }
        }

        private void OnRemoveColloCommand(object sender, EventArgs e)
        {
            var(pageModel, hasPageModel) = Control.OptionalBindingContext<PickPageModel>();
            Device.BeginInvokeOnMainThread(async () => await pageModel.RemoveSelectedColloAsync());
        }

        #endregion

        #region Control StackView - LeasePackage

        private void OnSelectLeasePackageCommand(object sender, EventArgs e)
        {
            // Если форма открыта, то вид формы анимируется
            ControlStore.ShowControl<LoadLeasePackageControlView>(Control);

            var (model, isModel) = Control.OptionalBindingContext<PickPageModel>();
            if (isModel == false || model.SelectedLeasePackage == null)
                return;


            model.ScanType = model.SelectLeasePackageScanType;
        }

        /// <summary>
        /// Same flow as the collo handler, but the error sound plays before the scan field is
        /// cleared.
        /// </summary>
        private async void OnLeasePackageCodeCompleted(object sender, EventArgs e)
        {
            if (sender == null)
                return;

            var(pageModel, hasModel) = Control.OptionalBindingContext<PickPageModel>();


            string code = pageModel?.SelectedLeasePackage?.Code;

            // Если код пустой, то игнорируем действие
            if (string.IsNullOrWhiteSpace(code))
                return;

            // Изменяем текущее положение штриха. Убираем вертикальное ограничение.
            // Нужно, если Пользователь отредактировал код в ручную и позиция штриха сместилась (ERP-934).
            if (ControlStore.IsControl<LoadLeasePackageControlView>(Control, out var control))
            {
                control.SetDefaultScanDirection();
            }

            // Валидация кода
            pageModel.SelectedLeasePackage?.Validate(pageModel.IsScanInternal);
            if (pageModel.SelectedLeasePackage.Valid == true)
            {
                bool isCorrect = await pageModel.TryLoadLeaseCargoAsync(pageModel.SelectedLeasePackage);

                if (isCorrect == true)
                {
                    ControlStore.ShowControl<LoadLeasePackageControlView>(Control);
                }
            }
            else
            {
                // Звуковой сигнал при неправильном считывании
                DependencyService.Get<ISystemService>().PlayMedia(SystemSound.ErrorSignal);

                await pageModel.ClearScanCodeAsync();

                // Если первый раз запускаем форму, то выводим штрихкод в исходном состянии, а дальше анимируем форму.
                if (hasAppearedA == false)
                {
                    hasAppearedA = true;
                    ControlStore.ShowControl<LoadLeasePackageControlView>(Control);
                }
                else
                {
                    await ControlStore.RepeatAnimationErrorAsync<LoadLeasePackageControlView>(Control);
                }
            }
        }

        private void OnRemoveLeasePackageCommand(object sender, EventArgs e)
        {
            var(pageModel, hasPageModel) = Control.OptionalBindingContext<PickPageModel>();
            Device.BeginInvokeOnMainThread(async () => await pageModel.RemoveSelectedLeasePackageAsync());
        }

        #endregion

        #region Layout - Sections

        /// <summary>
        /// The three sections are stacked in a fixed order: transport, collo, lease package.
        /// </summary>
        View CreatePickSections()
        {
            return new StackLayout
            {
                Children =
                {
                    CreateTransportSection(),
                    CreateColloSection(),
                    CreateLeasePackageSection()
                }
            };
        }

        View CreateTransportSection()
        {
            var removeButton = CreateCommandButton(nameof(PickPageModel.RemoveTransportCommand));

            var selectButton = CreateCommandButton(nameof(PickPageModel.SelectTransportCommand));
            // Both the select button and the code entry turn light pink while
            // SelectedTransport.Valid is false.
            AddInvalidTrigger(selectButton, "SelectedTransport.Valid");

            var code = CreateBoundEntry("SelectedTransport.Code");
            code.Completed += OnTransportCodeCompleted;
            AddInvalidTrigger(code, "SelectedTransport.Valid");

            var info = new StackLayout
            {
                Children =
                {
                    CreateBoundEntry("SelectedTransport.TransportName"),
                    CreateBoundLabel("SelectedTransport.SDtLoad", "SelectedTransport.HasDtLoad"),
                    CreateBoundEntry("SelectedTransport.PlaceUnload", "SelectedTransport.HasPlaceUnload"),
                    CreateBoundLabel("SelectedTransport.SCntWithMaterial")
                }
            };
            // The whole details block is shown or hidden by one page-model flag, on top of the
            // visibility bindings of single rows.
            info.SetBinding(IsVisibleProperty, nameof(PickPageModel.InfoTransportVisible));

            return new StackLayout
            {
                Children = { selectButton, code, removeButton, info }
            };
        }

        View CreateColloSection()
        {
            var showButton = CreateCommandButton(nameof(PickPageModel.ShowColloCommand));
            var removeButton = CreateCommandButton(nameof(PickPageModel.RemoveColloCommand));

            var selectButton = CreateCommandButton(nameof(PickPageModel.SelectColloCommand));
            AddInvalidTrigger(selectButton, "SelectedCollo.Valid");

            var code = CreateBoundEntry("SelectedCollo.Code");
            code.Completed += OnColloCodeCompleted;
            AddInvalidTrigger(code, "SelectedCollo.Valid");

            var info = new StackLayout
            {
                Children =
                {
                    CreateBoundEntry("SelectedCollo.ColloName"),
                    CreateBoundLabel("SelectedCollo.SCnt"),
                    CreateBoundLabel("SelectedCollo.SSizeInside"),
                    CreateBoundLabel("SelectedCollo.SSizeOutside")
                }
            };
            info.SetBinding(IsVisibleProperty, nameof(PickPageModel.InfoColloVisible));

            return new StackLayout
            {
                Children = { showButton, selectButton, code, removeButton, info }
            };
        }

        View CreateLeasePackageSection()
        {
            var showButton = CreateCommandButton(nameof(PickPageModel.ShowLeasePackageCommand));
            var removeButton = CreateCommandButton(nameof(PickPageModel.RemoveLeasePackageCommand));

            var selectButton = CreateCommandButton(nameof(PickPageModel.SelectLeasePackageCommand));
            AddInvalidTrigger(selectButton, "SelectedLeasePackage.Valid");

            var code = CreateBoundEntry("SelectedLeasePackage.Code");
            code.Completed += OnLeasePackageCodeCompleted;
            AddInvalidTrigger(code, "SelectedLeasePackage.Valid");

            var info = new StackLayout
            {
                Children =
                {
                    CreateBoundEntry("SelectedLeasePackage.Name")
                }
            };
            info.SetBinding(IsVisibleProperty, nameof(PickPageModel.InfoLeasePackageVisible));

            return new StackLayout
            {
                Children = { showButton, selectButton, code, removeButton, info }
            };
        }

        static Button CreateCommandButton(string commandPath)
        {
            var button = new Button();
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }

        static Label CreateBoundLabel(string textPath, string visiblePath = null)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, textPath);
            if (visiblePath != null)
                label.SetBinding(IsVisibleProperty, visiblePath);
            return label;
        }

        /// <summary>
        /// TwoWay binding writes typed or scanned text back to Code, which is the value the
        /// Completed handlers then read.
        /// </summary>
        static Entry CreateBoundEntry(string textPath, string visiblePath = null)
        {
            var entry = new Entry();
            entry.SetBinding(Entry.TextProperty, textPath, BindingMode.TwoWay);
            if (visiblePath != null)
                entry.SetBinding(IsVisibleProperty, visiblePath);
            return entry;
        }

        /// <summary>
        /// The trigger only fires when Valid equals false exactly, so a null Valid leaves the
        /// normal background. The trigger's target type is the view's runtime type.
        /// </summary>
        static void AddInvalidTrigger(View view, string validPath)
        {
            view.Triggers.Add(new DataTrigger(view.GetType())
            {
                Binding = new Binding(validPath),
                Value = false,
                Setters =
                {
                    new Setter { Property = BackgroundColorProperty, Value = Color.LightPink }
                }
            });
        }

        #endregion
    }
}
