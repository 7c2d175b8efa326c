/*
 * A user control that exposes ItemsSource as a dependency property so XAML can bind to it. When
 * its TableSettings element loads, it searches that element depth-first for the first
 * ScrollViewer. It then binds the header's width to that viewer's ViewportWidth, so the header
 * follows the visible content width.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace ChartingPlugin.ViewElements
{
    /// <summary>
    /// Interaction logic for VolumeProfileTableControl.xaml
    /// </summary>
    public partial class VolumeProfileTableControl : UserControl
    {
        SynchronizationContext syncContext { get; set; }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(Object), typeof(VolumeProfileTableControl), new UIPropertyMetadata(null));
        public Object ItemsSource
        {
            get { return (Object)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public VolumeProfileTableControl()
        {
            InitializeComponent();

            // Captures the constructing thread's context, which is null if that thread has none
            // set.
            syncContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// The search returns d itself if d is a ScrollViewer. Otherwise it returns the first match
        /// found by walking the children in order, or null when the subtree has none.
        /// </summary>
        ScrollViewer FindScrollViewer(DependencyObject d)
        {
            if (d is ScrollViewer) return d as ScrollViewer;
            for (Int32 i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
            {
                ScrollViewer sv = FindScrollViewer(VisualTreeHelper.GetChild(d, i));
                if (sv != null) return sv;
            }

            return null;
        }

        private void TableSettings_Loaded(object sender, RoutedEventArgs e)
        {
            // Searching in the Loaded handler means the element's visual children have been built
            // by then.
            ScrollViewer sv = FindScrollViewer(TableSettings);
            TableSettingsHeader.SetBinding(FrameworkElement.WidthProperty, new Binding("ViewportWidth") { Source = sv, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }
    }
}
