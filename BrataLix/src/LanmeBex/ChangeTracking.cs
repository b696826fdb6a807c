/*
 * Base classes for change notification and dirty tracking. NotifyPropertyChanged raises
 * PropertyChanged when a setter stores a different value, and can forward child objects'
 * notifications upward unchanged with the child as sender. ChangeTracking subscribes to its own
 * event, so any raised notification, forwarded ones included, sets IsChanged until AcceptChanges
 * clears it. The static extension attaches or detaches one handler across an array of notifiers,
 * skipping null slots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LanmeBex
{
    //https://www.codeproject.com/tips/1044760/inotifypropertychanged-implementation-a-comparison

    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        //http://stackoverflow.com/questions/1315621/implementing-inotifypropertychanged-does-a-better-way-exist

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SetAndNotify<T>(
            ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            // Compared before assigning so the event fires only on a real change; the field is
            // written either way, and a handler reading the property sees the new value.
            var changed = !EqualityComparer<T>.Default.Equals(field, value);
            field = value;
            if (changed)
            {
                RaisePropertyChanged(propertyName);
            }
        }

        protected virtual void SetNotifyListen<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
            where T: INotifyPropertyChanged
        {
            // The event fires after the field changes, so a handler reading the property here
            // sees the new value.
            var changed = !EqualityComparer<T>.Default.Equals(field, value);

            // Unhooking the old child stops its later changes from being forwarded; hooking the
            // new one makes its changes surface here. For example, a child raising "Width" makes
            // this object raise "Width" with the child as sender.
            if(field != null)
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

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// For children property changed to raise notification property changes on this
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void RaisePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Sender and args pass through untouched, so a forwarded change carries the child's
            // property name and differs from a local one only by its sender.
            PropertyChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Removes each subscriber from a snapshot of the invocation list; in ChangeTracking this
        /// also removes SetChanged, so IsChanged stops updating afterward.
        /// </summary>
        protected void ClearPropertyChangedHandlers()
        {
            if (PropertyChanged != null)
            {
                foreach (var d in PropertyChanged.GetInvocationList())
                {
                    PropertyChanged -= (PropertyChangedEventHandler)d;
                }
            }
        }
    }

    //https://visualstudiomagazine.com/articles/2016/05/01/implementing-change-tracking.aspx
    //another alterntive impelemntation

    public class ChangeTracking : NotifyPropertyChanged, IChangeTracking
    {
        //A concrete overriden implmentation of   IChangeTracking , IsChanged is false upon construction.    
        public bool IsChanged
        {
            get;set;
        }

        public void AcceptChanges()
        {
            // Only resets the flag; nothing is reverted or notified.
            IsChanged = false;
        }

        public void SetChanged(Object sender, PropertyChangedEventArgs e)
        {
            //This procedure is performed every time a property of the current instance is changed.
            IsChanged = true;
        }

        public ChangeTracking() : base()
        {
            // Subscribing to its own event makes every notification, from setters or forwarded
            // children, mark the object changed.
            PropertyChanged += SetChanged;
        }

        /// <summary>
        /// Forwarding goes through RaisePropertyChanged, so element changes also set IsChanged;
        /// pass the same array to StopListenArrayChanges before replacing it, or its elements keep
        /// forwarding.
        /// </summary>
        protected void ListenArrayChanges<T>(T[] array) where T : INotifyPropertyChanged
        {
            if (array != null)
            {
                array.AddPropertyChangedHandler(RaisePropertyChanged);
            }
        }

        protected void StopListenArrayChanges<T>(T[] array) where T : INotifyPropertyChanged
        {
            if (array != null)
            {
                array.RemovePropertyChangedHandler(RaisePropertyChanged);
            }
        }

    }

    public static class INotifyPropertyChangedExtension
    {
        /// <summary>
        /// Null slots are skipped, and elements stored into the array later are not hooked.
        /// </summary>
        public static void AddPropertyChangedHandler<T>(this T[] array, PropertyChangedEventHandler handler)
           where T : INotifyPropertyChanged
        {
            for(int i =0; i< array.Length; i++)
            {
                if (array[i] != null)
                {
                    array[i].PropertyChanged += handler;
                }
            }
        }

        public static void RemovePropertyChangedHandler<T>(this T[] array, PropertyChangedEventHandler handler)
            where T : INotifyPropertyChanged
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] != null)
                {
                    array[i].PropertyChanged -= handler;
                }
            }
        }
    }
}
