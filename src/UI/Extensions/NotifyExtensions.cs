/*
 * Helpers for classes that implement INotifyPropertyChanged. SetNotify stores a value and raises
 * the event only when EqualityComparer<T>.Default sees a change. The caller passes its event
 * delegate because an event cannot be raised from outside its own class.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace CalneTia.UI.Extensions
{
    public static class NotifyExtensions
    {
        /// <summary>
        /// 값이 바뀌었을 때만 필드에 넣고 알립니다. 바뀌었는지를 돌려줍니다.
        /// </summary>
        public static bool SetNotify<T>(this INotifyPropertyChanged sender, PropertyChangedEventHandler handler, ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            sender.NotifyPropertyChanged(handler, propertyName);
            return true;
        }

        public static void NotifyPropertyChanged(this INotifyPropertyChanged sender, PropertyChangedEventHandler handler, string propertyName)
        {
            if (handler != null)
                handler(sender, new PropertyChangedEventArgs(propertyName));
        }
    }
}
