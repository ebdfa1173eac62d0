/*
 * Lists the ACM codecs of the recorder's encoder in one drop-down and, whenever the codec changes,
 * that codec's formats in the other. OK copies both selected indexes into public fields for the
 * caller to read after ShowDialog returns. The caller must set m_recorder before the form loads.
 */
namespace InsertRecAtPos
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Lets the user choose one of the installed ACM codecs and one of its formats.
	/// </summary>
	public class FormACMCodecs : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboCodecs;
		private System.Windows.Forms.ComboBox comboFormats;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public AudioSoundRecorder.AudioSoundRecorder m_recorder;
		/// <summary>
		/// Only OK writes these two fields, so Cancel leaves the caller's values as they were.
		/// </summary>
		public int m_ACMCodec;
		public int m_ACMCodecFormat;
		// the recorder whose codecs are listed, and the indexes chosen on OK

		public FormACMCodecs()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.comboCodecs = new System.Windows.Forms.ComboBox();
			this.comboFormats = new System.Windows.Forms.ComboBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(264, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Installed codecs";
			// 
			// comboCodecs
			// 
			this.comboCodecs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboCodecs.Location = new System.Drawing.Point(8, 24);
			this.comboCodecs.Name = "comboCodecs";
			this.comboCodecs.Size = new System.Drawing.Size(264, 21);
			this.comboCodecs.TabIndex = 1;
			this.comboCodecs.SelectedIndexChanged += new System.EventHandler(this.comboCodecs_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(264, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Formats for selected codec";
			// 
			// comboFormats
			// 
			this.comboFormats.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboFormats.Location = new System.Drawing.Point(8, 72);
			this.comboFormats.Name = "comboFormats";
			this.comboFormats.Size = new System.Drawing.Size(264, 21);
			this.comboFormats.TabIndex = 3;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(56, 112);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(80, 24);
			this.buttonOK.TabIndex = 4;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(144, 112);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(80, 24);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "Cancel";
			// 
			// FormACMCodecs
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(280, 144);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.comboFormats);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.comboCodecs);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormACMCodecs";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Installed ACM codecs";
			this.Load += new System.EventHandler(this.FormACMCodecs_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void FormACMCodecs_Load(object sender, System.EventArgs e)
		{
			// Items are added in the recorder's order, so a combo index is also the codec index
			// the recorder takes.
			for(int nCodec = 0; nCodec < m_recorder.EncodeFormats.ACM.GetCodecsCount(); nCodec++) {
				comboCodecs.Items.Add(m_recorder.EncodeFormats.ACM.GetCodecDesc(nCodec));
			}
			if(comboCodecs.Items.Count > 0) {
				// This raises SelectedIndexChanged, which fills the formats list; with no codecs
				// both lists stay empty and OK stores -1 in both fields.
				comboCodecs.SelectedIndex = 0;
			}
		}

		private void comboCodecs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// lists the formats of the selected codec
			comboFormats.Items.Clear();
			int nCodec = comboCodecs.SelectedIndex;
			for(int nFormat = 0; nFormat < m_recorder.EncodeFormats.ACM.GetCodecFormatsCount(nCodec); nFormat++) {
				comboFormats.Items.Add(m_recorder.EncodeFormats.ACM.GetCodecFormatDesc(nCodec, nFormat));
			}
			comboFormats.SelectedIndex = 0;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			m_ACMCodec = comboCodecs.SelectedIndex;
			m_ACMCodecFormat = comboFormats.SelectedIndex;
		}
	}
}
