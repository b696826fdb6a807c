using Eto.Forms;
using Rhino.UI;
using System;
using System.ComponentModel;

namespace BrataLix
{
    // For this to work, at least one thing must be true..
    // 1) The class that creates this is not static
    // 2) The class this is embeded into is not static
    // you'll an error message like this Microsoft.CSharp.RuntimeBinder.RuntimeBinderException: 
    //'The best overloaded method match for 'Rhino.UI.EtoExtensions.RestorePosition(Eto.Forms.Window, System.Type)' has some invalid arguments'
    // In this case RestorePosition will work anyway due to null exception handle proection, you just won't store any unique data between sessions, everytime it run it will act like it is the first time it is run.


    //http://discourse.mcneel.com/t/rhinocommon-tutorial-16-eto-dialogs/30812/6
    public class DialogStorePos : Dialog
    {
        /// <summary>
        /// Position is restored after the base load completes, so the saved position overrides the
        /// default placement.
        /// </summary>
        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            this.RestorePosition();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The position is saved before the base closing runs, so it is stored even if a
            // handler cancels the close.
            this.SavePosition();
            base.OnClosing(e);
        }
    }

    /// <summary>
    /// Same position handling as the non-generic dialog, for dialogs that return a result.
    /// </summary>
    public class DialogStorePos<T> : Dialog<T>
    {
        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            this.RestorePosition();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            this.SavePosition();
            base.OnClosing(e);
        }
    }
}
