using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CommonCS
{
    /// <summary>
    ///  base generic client form class
    /// </summary>
    public class ClientForm : System.Windows.Forms.Form
    {
        public ClientForm()
        {
        }
        public virtual void UpdateUI(string text)
        {

        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 262);
            this.Name = "ClientForm";
            this.Load += new EventHandler(this.ClientForm_Load);
        }
        #endregion

        private void ClientForm_Load(object sender, System.EventArgs e)
        {

        }
    }
}
