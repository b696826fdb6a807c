/*
 * Subscribes or unsubscribes one PropertyChanged handler on each non-null element of an array, and
 * offers SetAndNotify as an extension for types that expose RaisePropertyChanged through an
 * interface.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LanmeBex
{
    public static class INotifyPropertyChangedExtension
    {
        public static void AddPropertyChangedHandler<T>(
            this T[] array, PropertyChangedEventHandler handler)
            where T : INotifyPropertyChanged
        {
            for (int i = 0; i < array.Length; i++)
            {
                // Null slots are skipped; subscribing twice adds the handler twice, so calls
                // should pair with RemovePropertyChangedHandler.
                if (array[i] != null)
                {
                    array[i].PropertyChanged += handler;
                }
            }
        }

        public static void RemovePropertyChangedHandler<T>(
            this T[] array, PropertyChangedEventHandler handler)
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

    public static class SetAndNotifyExtension
    {
        /// <summary>
        /// Raises event if values are not the same.
        /// </summary>
        public static void SetAndNotify<T>(this IRaisePropertyChanged sender,
            ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            // Assigns only when the value differs, so an equal value leaves the field untouched
            // and raises nothing.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                sender.RaisePropertyChanged(propertyName);
            }
        }
    }
}
