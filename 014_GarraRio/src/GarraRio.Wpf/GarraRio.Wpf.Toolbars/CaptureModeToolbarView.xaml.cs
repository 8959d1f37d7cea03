using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.Toolbars
{
  internal sealed class CaptureModeToolbarView : UserControl, IComponentConnector
  {
    private bool _contentLoaded;

    public CaptureModeToolbarView()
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
      Uri resourceLocator = new Uri("/GarraRio.Wpf;component/src/garrario.wpf/garrario.wpf.toolbars/capturemodetoolbarview.xaml", UriKind.Relative);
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
      this._contentLoaded = true;
    }
  }
}
