using System.Drawing.Drawing2D;

namespace LanmeBex
{
    public interface IRaisePropertyChanged
    {
        /// <summary>
        /// Implemented by types that use the SetAndNotify extension to raise their change event.
        /// </summary>
        void RaisePropertyChanged(string propertyName);
    }  
}
