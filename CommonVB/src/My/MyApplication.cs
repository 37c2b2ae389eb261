/*
 * Provides the My.Application object for this library as an empty subclass of the Visual Basic
 * ApplicationBase, hidden from IntelliSense and created on first use through MyProject.
 */
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.CompilerServices;

namespace CommonVB.My
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
    internal class MyApplication : global::Microsoft.VisualBasic.ApplicationServices.ApplicationBase
    {
        [DebuggerNonUserCode()]
        public MyApplication()
        {
        }
    }
}
