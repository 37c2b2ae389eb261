/*
 * Lets the user edit the saved settings: three numeric values and a display language. The
 * constructor builds the controls, loads a Config, switches the thread's UI culture to the saved
 * locale and fills the four labels from string resources. The Load event loads the Config again
 * and copies its values into the selectors. OK copies the selectors back into the same Config,
 * turns the combo box index into a culture name, saves, and closes with DialogResult.OK. The
 * locale order en-US, ru-RU, uk-UA must be the same in the Load handler, the OK handler and the
 * combo box items.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Media;
using System.Threading;
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

using RemotingObjects;
using CommonCS;
using GraphSound;
using SoundUtils;

namespace StenographyClient
{
    #region Class EditConfigDialog

    /// <summary>
    /// Dialog for editing application settings.
    /// </summary>
    public class EditConfigDialog : System.Windows.Forms.Form
    {
        #region Instance Data

        /// <summary>
        /// Editing config structures.
        /// </summary>
        private Config cfg;

        #endregion

        #region Localization

        /// <summary>
        /// Built once in the constructor from the saved locale and used only to set the thread's UI
        /// culture.
        /// </summary>
        private CultureInfo lCurrentCulture;
        /// <summary>
        /// Looks up the label strings in this assembly's StenographyClient.StenographyClient
        /// resources, using whatever UI culture the thread has at each GetString call.
        /// </summary>
        private ResourceManager lResourceManager = new ResourceManager("StenographyClient.StenographyClient", Assembly.GetExecutingAssembly());
        private CultureInfo lEnglishCulture = new CultureInfo("en-US");
        private CultureInfo lRussianCulture = new CultureInfo("ru-RU");
        private CultureInfo lUkrainianCulture = new CultureInfo("uk-UA");

        #endregion

        #region Controls

        /// <summary>
        /// InitializeComponent sets the arrow steps: deviation moves by 500000, the pause by 10 and
        /// the segment length by 500.
        /// </summary>
        private System.Windows.Forms.NumericUpDown DeviationSelector;
        private System.Windows.Forms.NumericUpDown PauseWindowSelector;
        private System.Windows.Forms.NumericUpDown SegmentWindowSelector;
        /// <summary>
        /// Its three item texts come from the form resources, and their index order is the one both
        /// locale switches use.
        /// </summary>
        private System.Windows.Forms.ComboBox LocaleSelector;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// button1 is OK and button2 is Cancel, and InitializeComponent wires each one to its Click
        /// handler below.
        /// </summary>
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components stays null unless something assigns a container, so usually only
            // base.Dispose runs, and that disposes the controls held in Controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Class Code

        /// <summary>
        /// Dialog constructor.
        /// </summary>
        public EditConfigDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // The Config must be loaded before the culture switch because the locale comes from
            // it. If Load throws, construction fails and no dialog is shown.
            cfg = new Config();
            cfg.Load();

            // Load current culture from application config
            lCurrentCulture = new CultureInfo(cfg.Locale);
            // UI culture is switched only after InitializeComponent, so designer resources stay in
            // the previous culture; UpdateUI relies on this order to pick the saved language. It
            // stays set on the thread after the dialog closes.
            Thread.CurrentThread.CurrentUICulture = lCurrentCulture;
            
            // For example, with ru-RU saved, GetString tries the ru-RU resources first, then
            // neutral ru, then the default resources.
            UpdateUI();
        }


        /// <summary>
        /// Load event handler.
        /// </summary>
        private void EditConfigDialog_Load(object sender, System.EventArgs e)
        {
            // Reloads the config, so any values changed on cfg since construction are replaced by
            // what is stored.
            cfg.Load();

            // The NumericUpDown Value setter throws when a stored value is outside the control's
            // range: deviation 0..10000000, pause 20..1000, segment 1000..1000000.
            DeviationSelector.Value = cfg.Deviation;
            // PauseWindow is a double and needs an explicit cast to decimal; a NaN or infinite
            // value makes this cast throw. The two int values convert implicitly.
            PauseWindowSelector.Value = (decimal)cfg.PauseWindow;
            SegmentWindowSelector.Value = cfg.SegmentLength;

            // Indexes must match the order of the LocaleSelector items; an unknown locale shows as
            // English.
            switch (cfg.Locale) 
            {
                // A switch on a string compares ordinally and case-sensitively, so a stored
                // "en-us" falls through to the default case.
                case "en-US":
                    LocaleSelector.SelectedIndex = 0;
                    break;
                case "ru-RU":
                    LocaleSelector.SelectedIndex = 1;
                    break;
                case "uk-UA":
                    LocaleSelector.SelectedIndex = 2;
                    break;
                default:
                    LocaleSelector.SelectedIndex = 0;
                    break;
            }
        }

        /// <summary>
        /// OK event handler.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            // Casting decimal to int drops any fraction. The selector ranges all fit in int, so
            // the cast cannot overflow.
            cfg.Deviation = (int)DeviationSelector.Value;
            // The selector has no decimal places, so the stored pause is always a whole number.
            cfg.PauseWindow = (double)PauseWindowSelector.Value;
            cfg.SegmentLength = (int)SegmentWindowSelector.Value;
            
            // An index of -1 (nothing selected) or any unexpected index saves "en-US".
            switch (LocaleSelector.SelectedIndex)
            {
                case 0:
                    cfg.Locale = "en-US";
                    break;
                case 1:
                    cfg.Locale = "ru-RU";
                    break;
                case 2:
                    cfg.Locale = "uk-UA";
                    break;
                default:
                    cfg.Locale = "en-US";
                    break;
            }
            
            // Saving runs before DialogResult is set, so if Save throws the dialog stays open.
            cfg.Save();

            // Only this path returns OK to the caller of ShowDialog. Closing the dialog from the
            // title bar returns Cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Cancel event handler.
        /// </summary>
        private void button2_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult closes a modal dialog without Close; nothing is saved.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Perform localization.
        /// </summary>
        private void UpdateUI()
        {
            // GetString reads the thread's CurrentUICulture and returns null for a missing key,
            // leaving the label empty.
            this.label1.Text = lResourceManager.GetString("DeviationLabel");
            this.label2.Text = lResourceManager.GetString("PauseWindowLabel");
            this.label3.Text = lResourceManager.GetString("SegmentLengthLabel");
            this.label4.Text = lResourceManager.GetString("LocaleLabel");
        }
        
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditConfigDialog));
            this.DeviationSelector = new System.Windows.Forms.NumericUpDown();
            this.PauseWindowSelector = new System.Windows.Forms.NumericUpDown();
            this.SegmentWindowSelector = new System.Windows.Forms.NumericUpDown();
            this.LocaleSelector = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.DeviationSelector)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PauseWindowSelector)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SegmentWindowSelector)).BeginInit();
            this.SuspendLayout();
            // 
            // DeviationSelector
            // 
            this.DeviationSelector.Increment = new decimal(new int[] {
                                                                         500000,
                                                                         0,
                                                                         0,
                                                                         0});
            resources.ApplyResources(this.DeviationSelector, "DeviationSelector");
            this.DeviationSelector.Maximum = new decimal(new int[] {
                                                                       10000000,
                                                                       0,
                                                                       0,
                                                                       0});
            this.DeviationSelector.Name = "DeviationSelector";
            this.DeviationSelector.Value = new decimal(new int[] {
                                                                     500000,
                                                                     0,
                                                                     0,
                                                                     0});
            // 
            // PauseWindowSelector
            // 
            this.PauseWindowSelector.Increment = new decimal(new int[] {
                                                                           10,
                                                                           0,
                                                                           0,
                                                                           0});
            resources.ApplyResources(this.PauseWindowSelector, "PauseWindowSelector");
            this.PauseWindowSelector.Maximum = new decimal(new int[] {
                                                                         1000,
                                                                         0,
                                                                         0,
                                                                         0});
            this.PauseWindowSelector.Minimum = new decimal(new int[] {
                                                                         20,
                                                                         0,
                                                                         0,
                                                                         0});
            this.PauseWindowSelector.Name = "PauseWindowSelector";
            this.PauseWindowSelector.Value = new decimal(new int[] {
                                                                       20,
                                                                       0,
                                                                       0,
                                                                       0});
            // 
            // SegmentWindowSelector
            // 
            this.SegmentWindowSelector.Increment = new decimal(new int[] {
                                                                            500,
                                                                            0,
                                                                            0,
                                                                            0});
            resources.ApplyResources(this.SegmentWindowSelector, "SegmentWindowSelector");
            this.SegmentWindowSelector.Maximum = new decimal(new int[] {
                                                                           1000000,
                                                                           0,
                                                                           0,
                                                                           0});
            this.SegmentWindowSelector.Minimum = new decimal(new int[] {
                                                                           1000,
                                                                           0,
                                                                           0,
                                                                           0});
            this.SegmentWindowSelector.Name = "SegmentWindowSelector";
            this.SegmentWindowSelector.Value = new decimal(new int[] {
                                                                         1000,
                                                                         0,
                                                                         0,
                                                                         0});
            // 
            // LocaleSelector
            // 
            this.LocaleSelector.FormattingEnabled = true;
            this.LocaleSelector.Items.AddRange(new object[] {
                                                                resources.GetString("LocaleSelector.Items"),
                                                                resources.GetString("LocaleSelector.Items1"),
                                                                resources.GetString("LocaleSelector.Items2")});
            resources.ApplyResources(this.LocaleSelector, "LocaleSelector");
            this.LocaleSelector.Name = "LocaleSelector";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // EditConfigDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.LocaleSelector);
            this.Controls.Add(this.SegmentWindowSelector);
            this.Controls.Add(this.PauseWindowSelector);
            this.Controls.Add(this.DeviationSelector);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditConfigDialog";
            this.Load += new System.EventHandler(this.EditConfigDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DeviationSelector)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PauseWindowSelector)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SegmentWindowSelector)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #endregion
    }
}
