/*
 * Backs a message-box popup with a title, a text and four optional buttons: OK, Cancel, a third
 * button and a button for a message on the PC. Each button is a MessageBoxButton, and a separate
 * bool property reads and writes its Visible flag. Init fills the title, the text and the OK and
 * Cancel buttons with fixed sample values, and leaves the other two buttons null until they are
 * assigned. Every button command calls close with a dialog result: Cancel passes Cancel and the
 * other three pass OK.
 */
using BELMEZA.Scan.Models;
using FreshMvvm;
using System.Windows.Input;
using Xamarin.Forms;
using BELMEZA.Scan.Communication;

namespace BELMEZA.Scan.PageModels
{
	public class MessageBoxPageModel : FreshBasePageModel
	{
		MessageBoxButton _buttonOK;
		MessageBoxButton _buttonCancel;
		MessageBoxButton _button3;
		MessageBoxButton _buttonMessageOnPC;
		string _title;
		string _text;

		public MessageBoxPageModel()
		{
		}

		/// <summary>
		/// initData is passed to the base class only; the content shown does not depend on it.
		/// </summary>
		public override void Init(object initData)
		{
			base.Init(initData);
			Title = "Titel";
			Text = "my multiline\nText\nwith line 3";
			// OK gets a blue text color, while Cancel keeps the MessageBoxButton defaults.
			_buttonOK = new MessageBoxButton { Text = "OK", ForeColor = Color.Blue };
			_buttonCancel = new MessageBoxButton { Text = "Cancel" };
		}

		/// <summary>
		/// Title and Text raise no change notification, so a value assigned after the view has
		/// bound is not shown.
		/// </summary>
		public string Title
		{
			get => _title;
			set => _title = value;
		}
        public string Text
        {
            get => _text;
            set => _text = value;
        }

        public bool ButtonOKVisible
        {
            // A missing button reads as hidden. Setting visibility on a null button is ignored and
            // raises no change.
            get => _buttonOK?.Visible ?? false;
            set
            {
                if (_buttonOK != null)
                {
                    _buttonOK.Visible = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Replacing the button raises ButtonOK only, not ButtonOKVisible, so a view bound to the
        /// visibility flag keeps its old value until that flag is raised.
        /// </summary>
        public MessageBoxButton ButtonOK
        {
            get => _buttonOK;
            set
            {     
                _buttonOK = value;
                RaisePropertyChanged();
            }
        }
        public bool ButtonCancelVisible
        {
            get => _buttonCancel?.Visible ?? false;
            set
            {
                if (_buttonCancel != null)
                {
                    _buttonCancel.Visible = value;
                    RaisePropertyChanged();
                }
            }
        }
        public MessageBoxButton ButtonCancel
        {
            get => _buttonCancel;
            set
            {
                _buttonCancel = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Follows the same null rule as ButtonOKVisible; with Init alone, the third button stays
        /// null and reads as hidden.
        /// </summary>
        public bool Button3Visible
        {
            get => _button3?.Visible ?? false;
            set
            {
                if (_button3 != null)
                {
                    _button3.Visible = value;
                    RaisePropertyChanged();
                }
            }
        }
        public MessageBoxButton Button3
        {
            get => _button3;
            set
            {
                _button3 = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// The PC button is also left null by Init, so it reads as hidden until a button is
        /// assigned.
        /// </summary>
        public bool ButtonMessageOnPCVisible
        {
            get => _buttonMessageOnPC?.Visible ?? false;
            set
            {
                if (_buttonMessageOnPC != null)
                {
                    _buttonMessageOnPC.Visible = value;
                    RaisePropertyChanged();
                }
            }
        }
        public MessageBoxButton ButtonMessageOnPC
        {
            get => _buttonMessageOnPC;
            set
            {
                _buttonMessageOnPC = value;
                RaisePropertyChanged();
            }
        }

        public ICommand ButtonOKCommand
        {
            get
            {
                return new Command(() =>
                {
                    close(BTSDialogResult.OK);
                });
            }
        }

        public ICommand ButtonCancelCommand
        {
            get
            {
                return new Command(() =>
                {
                    close(BTSDialogResult.Cancel);
                });
            }
        }

        public ICommand Button3Command
        {
            get
            {
                return new Command(() =>
                {
                    // The third button reports OK, the same result as the OK button, so a caller
                    // cannot tell the two apart by result.
                    close(BTSDialogResult.OK);
                });
            }
        }

        public ICommand ButtonMessageOnPCCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Also reports OK, like the OK and third buttons.
                    close(BTSDialogResult.OK);
                });
            }
        }


        /// <summary>
        /// Receives the result from every button command; Cancel is the only command that does not
        /// pass OK.
        /// </summary>
        void close(BTSDialogResult result)
        {
        }
    }
}
