using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LanmeBex
{
    /// <summary>
    /// This class factors out repeated code within a particular sets of class that implements INotifyPropertyChanged (and IRaisePropertyChanged)
    /// There's some limitation why not to be used directly as a base class, 
    /// such as the SetProperty code can not separate into get; and set;, may be something to do with type being passed in.
    /// </summary>
    public static class SetAndNotifyExtension
    {
        public static void SetAndNotify<T>(this IRaisePropertyChanged sender,
            ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            // Unlike the base-class version, the field is left alone when the value is equal, so
            // no assignment and no event happen.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                sender.RaisePropertyChanged(propertyName);
            }
        }

    }

}
