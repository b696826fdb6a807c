using System;

namespace BrataLix
{
    public static class PrintGlobalMethod
    {
        /// <summary>
        /// Print a value to Rhino-Grasshopper command prompt
        ///Rhino and Grasshopper's: RhinoApp.WriteLine may not work in console app - in which case use Console.writeline()
        /// </summary>
        /// <typeparam name="T">.ToString() should be override on argument type T</typeparam>
        /// <param name="value"></param>
        public static void Print<T>(T value)
        {
            // A null value throws here, since ToString is called on it directly.
            Rhino.RhinoApp.WriteLine(value.ToString());
        }
    }
}
