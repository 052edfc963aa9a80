using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Model.Enums;

namespace ObroTra.Util
{
    /// <summary>
    /// Base of every view model: raises PropertyChanged for a property named by an expression and
    /// keeps the status code of the last server reply.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Status code of the last server reply the view model handled.
        /// </summary>
        public StatusCodeEnum StatusCode { get; set; }

        /// <summary>
        /// Raises PropertyChanged for the property the expression reads, e.g. () => Name.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
            }
        }
    }
}
