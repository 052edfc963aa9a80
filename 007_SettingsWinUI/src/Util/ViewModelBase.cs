namespace SettingsWinUI.Util
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;

    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the property the expression names, as in () => Property.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
            }
        }

        /// <summary>
        /// Closes the window that shows this view model, as its own or its content's data context.
        /// </summary>
        protected void Close()
        {
            Window window = Application.Current.Windows.OfType<Window>()
                .FirstOrDefault(w => w.DataContext == this || (w.Content is FrameworkElement && ((FrameworkElement)w.Content).DataContext == this));
            if (window != null)
            {
                window.Close();
            }
        }
    }
}
