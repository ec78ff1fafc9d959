/*
 * Extends the IUserDialogs interface from Acr.UserDialogs with an optional beep: a settable beep
 * file and on/off switch, alert, confirm and action-sheet overloads that take a beep flag, and
 * read access to the active progress dialog.
 */
using Acr.UserDialogs;
using System.Threading;
using System.Threading.Tasks;

namespace BELMEZA.Scan.Interfaces
{
  public interface IDwUserDialogs : IUserDialogs
  {
    void SetBeepFile(string audioFileName = null);
    bool EnableBeep { get; set; }
    Task AlertAsync(string message, bool beep, string title = null, string okText = null, CancellationToken? cancelToken = null);
    Task AlertAsync(AlertConfig config, bool beep, CancellationToken? cancelToken = null);
    Task<bool> ConfirmAsync(string message, bool beep, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
    Task<bool> ConfirmAsync(ConfirmConfig config, bool beep, CancellationToken? cancelToken = null);
    /// <summary>
    /// Because buttons is a params array after optional parameters, passing buttons positionally
    /// means supplying destructive and cancelToken first.
    /// </summary>
    Task<string> ActionSheetAsync(string title, bool beep, string cancel, string destructive = null, CancellationToken? cancelToken = null, params string[] buttons);
    IProgressDialog ActiveProgressDialog { get; }
    bool ProgressDialogIsShowing { get; }
  }
}
