using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TextHelper;

namespace RalveTro
{
	/// <summary>
	/// Provide dialog for adding, changing and deleting hotstrings
	/// </summary>
	public partial class EditHotstringsDialog : Form
	{
		/// <summary>
		/// The HotstringReplacer dictionary
		/// </summary>
		public TextHelper.HotstringReplacer Hotstrings
		{
			get
			{
				return lHotstrings;
			}
			set
			{
				lHotstrings = value;
			}
		}

		/// <summary>
		/// Constructor for EditHotstringsDialog
		/// </summary>
		/// <param name="hotstrings"></param>
		public EditHotstringsDialog(HotstringReplacer hotstrings)
		{
			lHotstrings = hotstrings;
			InitializeComponent();
			// Must follow InitializeComponent, because the list box it fills is created there.
			DisplayHotstrings();
		}

		/// <summary>
		/// Add the keys and values to the dialog list box
		/// </summary>
		public void DisplayHotstrings()
		{
			// Clear first so that each rebuild after an add, change or delete does not append
			// duplicate rows.
			this.hotstringsListbox.Items.Clear();

			//add hotstrings to the list box
			foreach (KeyValuePair<string, string> p in lHotstrings)
			{
				this.hotstringsListbox.Items.Add(p.Key + "|" + p.Value);
			}
		}

		/// <summary>
		/// Add hotstring to hotstring dictionary or replace existing value
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void addHotstringButton_Click(object sender, EventArgs e)
		{
			//check for empty text
			if (string.IsNullOrEmpty(this.keyTextBox.Text))
			{
				MessageBox.Show("The text to replace cannot be empty", "Error", MessageBoxButtons.OK);
				return;
			}

			//check for existing key and allow change if key already exists
			if (lHotstrings.ContainsKey(this.keyTextBox.Text))
			{
				// Answering No leaves the stored value unchanged; the list is still rebuilt below.
				if (MessageBox.Show("Hotstring for \"" + this.keyTextBox.Text + "\" already exists. Replace?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					lHotstrings[this.keyTextBox.Text] = this.valueTextBox.Text;
				}
			}
			else //add hotstring to dictionary
			{
				lHotstrings[this.keyTextBox.Text] = this.valueTextBox.Text;
			}

			//update hotstring listbox with new values
			DisplayHotstrings();
		}

		/// <summary>
		/// Delete the selected hotstring
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void deleteHotstringButton_Click(object sender, EventArgs e)
		{
			// -1 means nothing is selected, so there is nothing to delete.
			if (this.hotstringsListbox.SelectedIndex > -1)
			{
				// Rows are listed in the replacer's key order, so the selected row's index gives its
				// key, even a key that holds a '|'.
				string k = new List<string>(lHotstrings.Keys)[this.hotstringsListbox.SelectedIndex];
				lHotstrings.Remove(k);

				//update hotstring listbox with new values
				DisplayHotstrings();
			}

		}

		/// <summary>
		/// Select hotstring from list and populate text boxes.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void hotstringsListbox_SelectedIndexChanged(object sender, EventArgs e)
		{
			string k = null;
			// Clearing the list also raises this event with no item selected; this check skips
			// that case.
			if (!string.IsNullOrEmpty((string)hotstringsListbox.SelectedItem))
			{
				// The selected row's index gives its key, as in deleteHotstringButton_Click.
				k = new List<string>(lHotstrings.Keys)[hotstringsListbox.SelectedIndex];
			}
			if (!string.IsNullOrEmpty(k))
			{
				this.keyTextBox.Text = k;
				this.valueTextBox.Text = lHotstrings[k];
			}
		}

		/// <summary>
		/// Close dialog
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CloseButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

	}
}
