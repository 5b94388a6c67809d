// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the Windows Mobile soft keyboard.
// There is no soft keyboard here: the panel only keeps the Enabled flag it is given, and nothing
// feeds it.

using System.ComponentModel;

namespace Microsoft.WindowsCE.Forms
{
    /// <summary>
    /// The on-screen keyboard. Enabled shows or hides it on a device; here it is only a flag.
    /// </summary>
    public class InputPanel : Component
    {
        /// <summary>
        /// Adds the panel to the form's container, so it is disposed with the form.
        /// </summary>
        public InputPanel(IContainer container)
        {
            container.Add(this);
        }

        public bool Enabled { get; set; }
    }
}
