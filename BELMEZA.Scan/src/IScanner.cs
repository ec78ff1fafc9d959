/*
 * Scanner contract: callers subscribe to scan-data and status-text events, set a configuration,
 * switch the scanner on or off, and start an asynchronous read.
 */
using System;
using System.Threading.Tasks;
using BELMEZA.Scan.Models;

// ReSharper disable once CheckNamespace
namespace BELMEZA.Scan {
public interface IScanner {
  event EventHandler<StatusEventArgs> OnScanDataCollected;
  event EventHandler<string> OnStatusChanged;

  Task Read(FreshMvvm.FreshBasePageModel pageModel = null);

  void Enable();
  void Disable();

  void SetConfig(IScannerConfig a_config);
}
}
