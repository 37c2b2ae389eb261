using System;
using System.Reflection;

namespace Tests
{
    static class Ui
    {
        /// <summary>Raises a control's event as the user's input does, through its protected On... method.</summary>
        public static void Raise(object control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }
    }
}
