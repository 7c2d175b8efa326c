namespace WPFHosting
{
  using System;
  using System.Windows;
  using System.Windows.Interop;


  /// <summary>
  /// Delegate to called when wpf get the first paint
  /// </summary>
  /// <param name="hwnd">the <see cref="IntPtr"/></param>
  public delegate void HwndSourceFirstPaint(IntPtr hwnd);
}
