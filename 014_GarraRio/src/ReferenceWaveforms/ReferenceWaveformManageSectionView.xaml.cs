using System.Windows.Controls;

using Velbebex.ViewModels.ReferenceWaveforms;

namespace GarraRio.Wpf.ReferenceWaveforms;

/// <summary>
/// User control used to display and manage reference waveforms.
/// </summary>
internal sealed partial class ReferenceWaveformManageSectionView : UserControl
{
   /// <summary>
   /// Constructs a new instance of type <see cref="ReferenceWaveformManageSectionView"/>.
   /// </summary>
   public ReferenceWaveformManageSectionView()
   {
      this.InitializeComponent();
   }

   /// <summary>
   /// Constructs a new instance of type <see cref="ReferenceWaveformManageSectionView"/>.
   /// </summary>
   /// <param name="viewModel">
   /// An instance of <see cref="ReferenceWaveformAddSectionViewModel"/> for this view to display.
   /// </param>
   public ReferenceWaveformManageSectionView(ReferenceWaveformAddSectionViewModel viewModel)
      : this()
   {
      // The view model is assigned after this() has loaded the markup, so bindings resolve against
      // it.
      this.DataContext = viewModel;
   }
}
