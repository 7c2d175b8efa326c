namespace WPFHosting
{
  using System;
  using System.Windows.Controls;
  using System.Windows.Interop;


  /// <summary>
  /// Shows the view of <see cref="GetView"/> in a child window of the host's window
  /// </summary>
  public abstract class CWPFLocalHostControl
  {
    const int WS_CHILD = 0x40000000, WS_VISIBLE = 0x10000000, WS_CLIPCHILDREN = 0x02000000;

    private HwndSource _source;

    /// <summary>
    /// The view model of the view
    /// </summary>
    protected object context;

    protected abstract Control GetView();

    public int GetWPFControlHwnd(IntPtr parent, int x, int y, int width, int height)
    {
      var param = new HwndSourceParameters("VolumeProfileSettings", width, height)
      {
        ParentWindow = parent,
        PositionX = x,
        PositionY = y,
        WindowStyle = WS_CHILD | WS_VISIBLE | WS_CLIPCHILDREN
      };
      _source = new HwndSource(param) { RootVisual = GetView() };
      return _source.Handle.ToInt32();
    }

    /// <summary>
    /// Disposes the view model and the window; later calls do nothing
    /// </summary>
    public virtual int Close(int apply)
    {
      var vm = context as IDisposable;
      if (vm != null)
        vm.Dispose();
      context = null;
      if (_source != null)
        _source.Dispose();
      _source = null;
      return apply;
    }
  }
}
