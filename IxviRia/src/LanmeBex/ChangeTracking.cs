using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LanmeBex
{
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises event if values are not the same.
        /// </summary>
        protected virtual void SetAndNotify<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            // The event is raised after the field is assigned, so handlers that read the property
            // see the new value.
            var changed = !EqualityComparer<T>.Default.Equals(field, value);
            field = value;
            if (changed)
            {
                RaisePropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Changes event handler if changab object value is
        /// INotifyProperty.
        /// </summary>
        protected virtual void SetNotifyListen<T>(ref T field, T value, [CallerMemberName] string propertyName = "") 
            where T : INotifyPropertyChanged
        {
            // Raised after the swap, as in SetAndNotify. The old value is unsubscribed and the
            // new one subscribed even when the two are equal.
            var changed = !EqualityComparer<T>.Default.Equals(field, value);

            if (field != null)
            {
                field.PropertyChanged -= RaisePropertyChanged;
            }

            field = value;

            if (value != null)
            {
                value.PropertyChanged += RaisePropertyChanged;
            }

            if (changed)
            {
                RaisePropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Raises propert changed event.
        /// Can be called explicitelly from child classes.
        /// Needed for lists that would not be refreshed
        /// when an element is added.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            var e = new PropertyChangedEventArgs(propertyName);
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Forwards a child's event with the child as the sender, so listeners see the original
        /// source.
        /// </summary>
        protected void RaisePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(sender, e);
        }

        // Child class DOES NOT HAVE TO BE ChangeTracking!
        // If it is not, this method is called explicitelly.
        protected void ClearPropertyChangedHandlers()
        {
            if (PropertyChanged == null) return;

            // Every subscriber is removed, including ChangeTracking's own SetChanged, and after
            // that IsChanged stops updating.
            foreach (var d in PropertyChanged.GetInvocationList())
            {
                PropertyChanged -= (PropertyChangedEventHandler)d;
            }
        }
    }

    /// <summary>
    /// IsChanged becomes true on any property change, including changes forwarded from children,
    /// until AcceptChanges is called.
    /// </summary>
    public class ChangeTracking : NotifyPropertyChanged, IChangeTracking
    {
        public bool IsChanged { get; set; }
        
        public void AcceptChanges()
        {
            IsChanged = false;
        }

        public void SetChanged(object sender, PropertyChangedEventArgs e)
        {
            IsChanged = true;
        }

        public ChangeTracking()
        {
            PropertyChanged += SetChanged;
        }

        /// <summary>
        /// Children forward their events through this object, which marks it changed. Call
        /// StopListenArrayChanges before replacing the array so the old children are not kept
        /// subscribed.
        /// </summary>
        protected void ListenArrayChanges<T>(T[] array)
            where T : INotifyPropertyChanged
        {
            if (array != null)
            {
                array.AddPropertyChangedHandler(RaisePropertyChanged);
            }
        }

        protected void StopListenArrayChanges<T>(T[] array)
            where T : INotifyPropertyChanged
        {
            if (array != null)
            {
                array.RemovePropertyChangedHandler(RaisePropertyChanged);
            }
        }
    }
}
