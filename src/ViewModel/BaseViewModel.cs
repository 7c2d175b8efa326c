/*
 * Base of the view models: it keeps a parent and raises PropertyChanged with a name taken from a
 * lambda such as () => Name, so the name follows a rename of the property. Dispose does nothing
 * here.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace ChartingPlugin.ViewModel
{
    /// <summary> Base of the view models: change notification named by a property expression. </summary>
    public class BaseViewModel : INotifyPropertyChanged, IDisposable
    {
        public BaseViewModel(BaseViewModel parent)
        {
            Parent = parent;
        }

        public BaseViewModel Parent { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            // Reading the handler into a local means one removed after the null check is still not
            // null when called.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(Notify.GetPropertyName(property)));
        }

        public virtual void Dispose()
        {
        }
    }

    public static class Notify
    {
        public static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            // The lambda body must be a plain member access; any other form fails this cast.
            return ((MemberExpression)property.Body).Member.Name;
        }
    }
}
