using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.Toolbars
{
  internal sealed class CapturePlaybackToolbarView : UserControl, IComponentConnector
  {
    internal PlaybackButton PlaybackButton;
    private bool _contentLoaded;

    public CapturePlaybackToolbarView()
    {
      this.InitializeComponent();
    }

    [DebuggerNonUserCode]
    [GeneratedCodeAttribute("PresentationBuildTasks", "10.0.14.0")]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
      {
        return;
      }
      this._contentLoaded = true;
      Uri resourceLocator = new Uri("/GarraRio.Wpf;component/src/garrario.wpf/garrario.wpf.toolbars/captureplaybacktoolbarview.xaml", UriKind.Relative);
      Application.LoadComponent((object)this, resourceLocator);
    }

    [DebuggerNonUserCode]
    [GeneratedCodeAttribute("PresentationBuildTasks", "10.0.14.0")]
    internal Delegate _CreateDelegate(Type delegateType, string handler)
    {
      return Delegate.CreateDelegate(delegateType, (object)this, handler);
    }

    [DebuggerNonUserCode]
    [GeneratedCodeAttribute("PresentationBuildTasks", "10.0.14.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target)
    {
      if (connectionId == 1)
        this.PlaybackButton = (PlaybackButton)target;
      else
        this._contentLoaded = true;
    }
  }
}
