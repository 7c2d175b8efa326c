/*
 * Hosts the WPF volume-profile settings control inside a native properties window. GetView builds
 * a view model over the settings and binds it as the control's DataContext. Close passes apply or
 * cancel to that view model before closing the host. Apply passes 1, while Cancel and Dispose pass
 * 0.
 */
using System;
using System.Drawing;
using ChartingPlugin.Profile;
using VolumeProfile.ViewModel;
using VolumeProfile.ViewElements;
using System.Windows.Controls;
using ChartingPlugin.Settings;
using PowerLanguage;

namespace ChartingPlugin.ViewModel
{
    public class ViewPropertiesWnd : WPFHosting.CWPFLocalHostControl, IPropertiesWnd, IDisposable
    {
        public ViewPropertiesWnd(VolumeProfileSettings data)
        {
            _data = data;
        }

        public IntPtr Hwnd(IntPtr parent, int x, int y, int width, int height)
        {
            return new IntPtr(GetWPFControlHwnd(parent, x, y, width, height));
        }

        public Size Size
        {
            get
            {
                return new Size(470, 450);
            }
        }

        public string Title
        {
            get { return Resource.PropertiesWnd_Title_Volume_Profile; }
        }

        public void Activate()
        {

        }

        public bool Deactivate()
        {
            return true;
        }

        public void Apply()
        {
            Close(1);            
        }

        public void Cancel()
        {
            Close(0);
        }

        /// <summary>
        /// Only 1 applies; any other value cancels. If no view was built, so context is not the
        /// view model, only the base close runs.
        /// </summary>
        public override int Close(int apply)
        {
            VolumeProfileSettingsVM vm = context as VolumeProfileSettingsVM;
            if (vm != null)
            {
                if (apply == 1) { vm.Apply(); }
                else { vm.Cancel(); }
            }
            return base.Close(apply);
        }

        private VolumeProfileSettings _data;
        /// <summary>
        /// Cancels pending edits, drops the settings reference and forces a garbage collection.
        /// </summary>
        public void Dispose()
        {
            Close(0);
            _data = null;
            GC.Collect();
        }

        public void DisposeEx()
        {
            Dispose();
        }

        /// <summary>
        /// The view model receives the settings field by reference.
        /// </summary>
        protected override Control GetView()
        {
            context = new VolumeProfileSettingsVM(ref _data);

            return new VolumeProfileSettingsControl() { DataContext = context };
        }
    }
}
