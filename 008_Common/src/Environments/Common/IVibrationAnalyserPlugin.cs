/*
 * Declares a vibration analyser plug-in that raises events asking its host to save, load, print,
 * preview or show details, and that reports the VIN and changes in the vehicle communication
 * interface status.
 */
using System;
using MelnoZa.Common.Interfaces;

namespace MelnoZa.Common
{
   public interface IVibrationAnalyserPlugin
   {
      event SaveFileEvent SaveFile;
      event LoadFileEvent OnLoadFile;
      event PrintDataEvent OnPrintData;
      event PrintPreviewDataEvent OnPrintPreviewData;
      event ShowDetailsEvent OnShowDetails;
      event EventHandler<VehicleCommunicationInterfaceStatusEventArgs> VehicleCommunicationInterfaceStatusChanged;
      Func<string> GetLastDirectoryCallback { get; set; }
      string Vin { get; }
      bool HasVin { get; }
      bool RecordedDataOriginatedWithAFileLoadOperation { get; }
      bool UseAcquiredVin(string enteredVin);
      void SaveCompleted();
      void StartCapture();
   }

   public delegate void ShowDetailsEvent();
   public delegate void PrintDataEvent();
   public delegate void PrintPreviewDataEvent();
   public delegate void LoadFileEvent();
   /// <summary>
   /// automaticSaveNoUserInput tells the handler whether the save runs automatically, without input
   /// from the user.
   /// </summary>
   public delegate void SaveFileEvent(bool automaticSaveNoUserInput);
}
