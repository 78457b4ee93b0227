namespace GoldenEye.Common
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;

    /// <summary>
    /// Raises PropertyChanged by name or from a property expression such as () => this.Name.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            this.OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raises every change of the source again from this object, under the same name.
        /// </summary>
        protected void SubscribeForAndReRaisePropertyChanged(INotifyPropertyChanged source)
        {
            if (source != null)
            {
                source.PropertyChanged += (sender, e) => this.OnPropertyChanged(e.PropertyName);
            }
        }
    }
}
