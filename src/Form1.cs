// The recorder's namespace is imported here, outside the namespace declaration: imported inside it,
// the control type AudioSoundRecorder would hide its namespace in every AudioSoundRecorder.X name.
using AudioSoundRecorder;

namespace InsertRecAtPos
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;


	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{		
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ComboBox comboInputChannels;
		private System.Windows.Forms.ComboBox comboInputDevices;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Button buttonStopRecording;
		private System.Windows.Forms.Button buttonStartRecording;
		/// <summary>
		/// The recorder control through which every recording, playback and waveform analysis in
		/// this form goes; its events, not the button handlers, switch the buttons and labels
		/// between states.
		/// </summary>
		private AudioSoundRecorder.AudioSoundRecorder audioSoundRecorder1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton radioButtonWav;
		private System.Windows.Forms.RadioButton radioButtonMP3;
		private System.Windows.Forms.RadioButton radioButtonWma;
		private System.Windows.Forms.RadioButton radioButtonOgg;
		private System.Windows.Forms.RadioButton radioButtonAac;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Button buttonStop;
		private System.Windows.Forms.Button buttonPlay;
		private System.Windows.Forms.Label labelSize;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.RadioButton radioButtonMemory;
		private System.Windows.Forms.RadioButton radioButtonFile;
		private System.Windows.Forms.Label labelSoundDuration;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Timer timerReload;

		/// <summary>
		/// Index of the device in comboInputDevices, kept so that a failed switch to another device
		/// can put the combo back on the last accessible one.
		/// </summary>
		private short m_nCurrInputDevice;		
		/// <summary>
		/// Channel index, which is also the item index in comboInputChannels because the channels
		/// are added in order.
		/// </summary>
		private short m_nCurrInputChannel;
		// keeps trace of current settings
		
		private enumEncodingFormats m_nOutputFormat;
		/// <summary>
		/// An empty string means no file destination has been chosen yet, which makes Start open
		/// the save dialog first.
		/// </summary>
		private string m_strOutputPathname;
		// helps dealing with the output format and destination while recording

		private IntPtr m_hBitmapFull;

		/// <summary>
		/// Peak count from the last waveform analysis; zero means there is no waveform, and both
		/// drawing and mouse selection return early on it. It is a float so the peaks-per-pixel
		/// division in the mouse handler keeps its fraction.
		/// </summary>
		private float m_nTotalWavePeaks;
		/// <summary>
		/// Milliseconds covered by one peak, as reported by the last analysis; used to turn a
		/// clicked pixel into a time.
		/// </summary>
		private float m_fPeakDurationInMs;

		private System.Windows.Forms.PictureBox pictureBoxFull;
		private System.Windows.Forms.Button buttonPauseRecording;
		private System.Windows.Forms.RadioButton radioButtonInstalledCodec;

		/// <summary>
		/// X coordinate of the green marker in pictureBoxFull; zero puts it at the left edge, the
		/// start of the sound.
		/// </summary>
		private int m_nInsertionPosInPixels;
		/// <summary>
		/// The marker position in milliseconds, passed to SetInsertPos or SetMixingPos; zero means
		/// the beginning of the earlier session.
		/// </summary>
		private int m_nInsertionPosInMs;
		private System.Windows.Forms.Label labelInsertionPosition;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.RadioButton radioButtonInsertion;
		private System.Windows.Forms.RadioButton radioButtonMixing;
		// helps managiing the insertion/mixing position item

		[System.Runtime.InteropServices.DllImport("gdi32.dll")]

		public static extern bool DeleteObject(IntPtr hObject);

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Starts empty rather than null so the Length checks in the Start handler work before
			// any browse.
			m_strOutputPathname = "";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are disposed only on an explicit Dispose; the GDI bitmap handle is
			// released in Form1_Closed instead.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.comboInputChannels = new System.Windows.Forms.ComboBox();
			this.comboInputDevices = new System.Windows.Forms.ComboBox();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.buttonStopRecording = new System.Windows.Forms.Button();
			this.buttonStartRecording = new System.Windows.Forms.Button();
			this.audioSoundRecorder1 = new AudioSoundRecorder.AudioSoundRecorder();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.radioButtonInstalledCodec = new System.Windows.Forms.RadioButton();
			this.radioButtonAac = new System.Windows.Forms.RadioButton();
			this.radioButtonOgg = new System.Windows.Forms.RadioButton();
			this.radioButtonWma = new System.Windows.Forms.RadioButton();
			this.radioButtonMP3 = new System.Windows.Forms.RadioButton();
			this.radioButtonWav = new System.Windows.Forms.RadioButton();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.labelSoundDuration = new System.Windows.Forms.Label();
			this.buttonStop = new System.Windows.Forms.Button();
			this.buttonPlay = new System.Windows.Forms.Button();
			this.labelSize = new System.Windows.Forms.Label();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.radioButtonMemory = new System.Windows.Forms.RadioButton();
			this.radioButtonFile = new System.Windows.Forms.RadioButton();
			this.buttonPauseRecording = new System.Windows.Forms.Button();
			this.labelStatus = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.label1 = new System.Windows.Forms.Label();
			this.labelInsertionPosition = new System.Windows.Forms.Label();
			this.timerReload = new System.Windows.Forms.Timer(this.components);
			this.pictureBoxFull = new System.Windows.Forms.PictureBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.radioButtonMixing = new System.Windows.Forms.RadioButton();
			this.radioButtonInsertion = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.comboInputChannels);
			this.groupBox1.Controls.Add(this.comboInputDevices);
			this.groupBox1.Controls.Add(this.label12);
			this.groupBox1.Controls.Add(this.label11);
			this.groupBox1.Location = new System.Drawing.Point(32, 72);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(248, 112);
			this.groupBox1.TabIndex = 54;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Input settings";
			// 
			// comboInputChannels
			// 
			this.comboInputChannels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboInputChannels.Location = new System.Drawing.Point(8, 80);
			this.comboInputChannels.Name = "comboInputChannels";
			this.comboInputChannels.Size = new System.Drawing.Size(224, 21);
			this.comboInputChannels.TabIndex = 3;
			this.comboInputChannels.SelectedIndexChanged += new System.EventHandler(this.comboInputChannels_SelectedIndexChanged);
			// 
			// comboInputDevices
			// 
			this.comboInputDevices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboInputDevices.Location = new System.Drawing.Point(8, 40);
			this.comboInputDevices.Name = "comboInputDevices";
			this.comboInputDevices.Size = new System.Drawing.Size(224, 21);
			this.comboInputDevices.TabIndex = 2;
			this.comboInputDevices.SelectedIndexChanged += new System.EventHandler(this.comboInputDevices_SelectedIndexChanged);
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(8, 64);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(216, 24);
			this.label12.TabIndex = 1;
			this.label12.Text = "Input channels for selected input device";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(8, 24);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(224, 24);
			this.label11.TabIndex = 0;
			this.label11.Text = "Input devices";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(0, 8);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(584, 64);
			this.label10.TabIndex = 53;
			this.label10.Text = "This sample demonstrates how to perform a recording session (44100 Hz, Stereo, 16" +
				" bits) whose output can be kept in memory or stored  inside a disk file. After t" +
				"he first recording session it\'s possible to select an insertion/mixing position" +
				" for a further recording session that will be inserted or mixed at the given pos" +
				"ition. If no position is specified, the insertion/mixing point will be the begin" +
				"ning of the previous recording session";
			this.label10.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// buttonStopRecording
			// 
			this.buttonStopRecording.Enabled = false;
			this.buttonStopRecording.Location = new System.Drawing.Point(376, 192);
			this.buttonStopRecording.Name = "buttonStopRecording";
			this.buttonStopRecording.Size = new System.Drawing.Size(136, 32);
			this.buttonStopRecording.TabIndex = 56;
			this.buttonStopRecording.Text = "Stop recording session";
			this.buttonStopRecording.Click += new System.EventHandler(this.buttonStopRecording_Click);
			// 
			// buttonStartRecording
			// 
			this.buttonStartRecording.Location = new System.Drawing.Point(72, 192);
			this.buttonStartRecording.Name = "buttonStartRecording";
			this.buttonStartRecording.Size = new System.Drawing.Size(136, 32);
			this.buttonStartRecording.TabIndex = 55;
			this.buttonStartRecording.Text = "Start new recording session";
			this.buttonStartRecording.Click += new System.EventHandler(this.buttonStartRecording_Click);
			// 
			// audioSoundRecorder1
			// 
			this.audioSoundRecorder1.EncodeAacCustomString = null;
			this.audioSoundRecorder1.EncodeAacMode = AudioSoundRecorder.enumAacEncodeModes.aacMode;
			this.audioSoundRecorder1.EncodeAacQuality = 0F;
			this.audioSoundRecorder1.EncodeAacWrapInMP4 = false;
			this.audioSoundRecorder1.EncodeFormatForCdRipping = AudioSoundRecorder.enumEncodingFormats.enFormatWav;
			this.audioSoundRecorder1.EncodeFormatForExporting = AudioSoundRecorder.enumEncodingFormats.enFormatWav;
			this.audioSoundRecorder1.EncodeFormatForRecording = AudioSoundRecorder.enumEncodingFormats.enFormatWav;
			this.audioSoundRecorder1.EncodeMp3ABR = 0;
			this.audioSoundRecorder1.EncodeMp3CBR = 0;
			this.audioSoundRecorder1.EncodeMp3CustomString = null;
			this.audioSoundRecorder1.EncodeMp3Downmix = false;
			this.audioSoundRecorder1.EncodeMp3Mode = AudioSoundRecorder.enumMp3EncodeModes.mp3Cbr;
			this.audioSoundRecorder1.EncodeMp3Presets = AudioSoundRecorder.enumMp3EncodePresets.mp3PresetNone;
			this.audioSoundRecorder1.EncodeOggBitrate = 0;
			this.audioSoundRecorder1.EncodeOggCustomString = null;
			this.audioSoundRecorder1.EncodeOggDownmix = false;
			this.audioSoundRecorder1.EncodeOggMode = AudioSoundRecorder.enumOggEncodeModes.oggVBR;
			this.audioSoundRecorder1.EncodeOggQuality = 0F;
			this.audioSoundRecorder1.EncodeOggResampleFreq = 0;
			this.audioSoundRecorder1.EncodeWmaCBR = -1;
			this.audioSoundRecorder1.EncodeWmaMode = AudioSoundRecorder.enumWmaEncodeModes.wmaModeVBR;
			this.audioSoundRecorder1.EncodeWmaVBRQuality = 100;
			this.audioSoundRecorder1.Location = new System.Drawing.Point(16, 328);
			this.audioSoundRecorder1.Name = "audioSoundRecorder1";
			this.audioSoundRecorder1.SilenceThreshold = ((System.Int16)(0));
			this.audioSoundRecorder1.Size = new System.Drawing.Size(48, 48);
			this.audioSoundRecorder1.TabIndex = 57;
			this.audioSoundRecorder1.RecordingSize += new AudioSoundRecorder.AudioSoundRecorder.RecordingSizeEventHandler(this.audioSoundRecorder1_RecordingSize);
			this.audioSoundRecorder1.RecordingStarted += new AudioSoundRecorder.AudioSoundRecorder.EventHandler(this.audioSoundRecorder1_RecordingStarted);
			this.audioSoundRecorder1.RecordingResumed += new AudioSoundRecorder.AudioSoundRecorder.EventHandler(this.audioSoundRecorder1_RecordingResumed);
			this.audioSoundRecorder1.RecordingStopped += new AudioSoundRecorder.AudioSoundRecorder.RecordingStoppedEventHandler(this.audioSoundRecorder1_RecordingStopped);
			this.audioSoundRecorder1.WaveAnalysisStart += new AudioSoundRecorder.AudioSoundRecorder.EventHandler(this.audioSoundRecorder1_WaveAnalysisStart);
			this.audioSoundRecorder1.RecordingPaused += new AudioSoundRecorder.AudioSoundRecorder.EventHandler(this.audioSoundRecorder1_RecordingPaused);
			this.audioSoundRecorder1.WaveAnalysisPerc += new AudioSoundRecorder.AudioSoundRecorder.WaveAnalysisPercEventHandler(this.audioSoundRecorder1_WaveAnalysisPerc);
			this.audioSoundRecorder1.RecordingFinalizationDone += new AudioSoundRecorder.AudioSoundRecorder.RecordingFinalizationDoneEventHandler(this.audioSoundRecorder1_RecordingFinalizationDone);
			this.audioSoundRecorder1.RecordingFinalizationStarted += new AudioSoundRecorder.AudioSoundRecorder.EventHandler(this.audioSoundRecorder1_RecordingFinalizationStarted);
			this.audioSoundRecorder1.WaveAnalysisDone += new AudioSoundRecorder.AudioSoundRecorder.WaveAnalysisDoneEventHandler(this.audioSoundRecorder1_WaveAnalysisDone);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.radioButtonInstalledCodec);
			this.groupBox2.Controls.Add(this.radioButtonAac);
			this.groupBox2.Controls.Add(this.radioButtonOgg);
			this.groupBox2.Controls.Add(this.radioButtonWma);
			this.groupBox2.Controls.Add(this.radioButtonMP3);
			this.groupBox2.Controls.Add(this.radioButtonWav);
			this.groupBox2.Location = new System.Drawing.Point(304, 72);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(248, 112);
			this.groupBox2.TabIndex = 65;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Recording format";
			// 
			// radioButtonInstalledCodec
			// 
			this.radioButtonInstalledCodec.Location = new System.Drawing.Point(96, 72);
			this.radioButtonInstalledCodec.Name = "radioButtonInstalledCodec";
			this.radioButtonInstalledCodec.Size = new System.Drawing.Size(144, 24);
			this.radioButtonInstalledCodec.TabIndex = 5;
			this.radioButtonInstalledCodec.Text = "Installed Codec (ACM)";
			this.radioButtonInstalledCodec.MouseUp += new System.Windows.Forms.MouseEventHandler(this.radioButtonInstalledCodec_MouseUp);
			// 
			// radioButtonAac
			// 
			this.radioButtonAac.Location = new System.Drawing.Point(16, 72);
			this.radioButtonAac.Name = "radioButtonAac";
			this.radioButtonAac.Size = new System.Drawing.Size(72, 24);
			this.radioButtonAac.TabIndex = 4;
			this.radioButtonAac.Text = "AAC";
			this.radioButtonAac.MouseUp += new System.Windows.Forms.MouseEventHandler(this.radioButtonAac_MouseUp);
			// 
			// radioButtonOgg
			// 
			this.radioButtonOgg.Location = new System.Drawing.Point(96, 48);
			this.radioButtonOgg.Name = "radioButtonOgg";
			this.radioButtonOgg.Size = new System.Drawing.Size(88, 24);
			this.radioButtonOgg.TabIndex = 3;
			this.radioButtonOgg.Text = "OGG Vorbis";
			this.radioButtonOgg.MouseUp += new System.Windows.Forms.MouseEventHandler(this.radioButtonOgg_MouseUp);
			// 
			// radioButtonWma
			// 
			this.radioButtonWma.Location = new System.Drawing.Point(96, 24);
			this.radioButtonWma.Name = "radioButtonWma";
			this.radioButtonWma.Size = new System.Drawing.Size(72, 24);
			this.radioButtonWma.TabIndex = 2;
			this.radioButtonWma.Text = "WMA";
			this.radioButtonWma.MouseUp += new System.Windows.Forms.MouseEventHandler(this.radioButtonWma_MouseUp);
			// 
			// radioButtonMP3
			// 
			this.radioButtonMP3.Location = new System.Drawing.Point(16, 48);
			this.radioButtonMP3.Name = "radioButtonMP3";
			this.radioButtonMP3.Size = new System.Drawing.Size(72, 24);
			this.radioButtonMP3.TabIndex = 1;
			this.radioButtonMP3.Text = "MP3";
			this.radioButtonMP3.MouseUp += new System.Windows.Forms.MouseEventHandler(this.radioButtonMP3_MouseUp);
			// 
			// radioButtonWav
			// 
			this.radioButtonWav.Location = new System.Drawing.Point(16, 24);
			this.radioButtonWav.Name = "radioButtonWav";
			this.radioButtonWav.Size = new System.Drawing.Size(72, 24);
			this.radioButtonWav.TabIndex = 0;
			this.radioButtonWav.Text = "WAV";
			this.radioButtonWav.MouseUp += new System.Windows.Forms.MouseEventHandler(this.radioButtonWav_MouseUp);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.labelSoundDuration);
			this.groupBox3.Controls.Add(this.buttonStop);
			this.groupBox3.Controls.Add(this.buttonPlay);
			this.groupBox3.Controls.Add(this.labelSize);
			this.groupBox3.Controls.Add(this.buttonBrowse);
			this.groupBox3.Controls.Add(this.radioButtonMemory);
			this.groupBox3.Controls.Add(this.radioButtonFile);
			this.groupBox3.Location = new System.Drawing.Point(16, 232);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(400, 96);
			this.groupBox3.TabIndex = 66;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Recording results";
			// 
			// labelSoundDuration
			// 
			this.labelSoundDuration.Enabled = false;
			this.labelSoundDuration.Location = new System.Drawing.Point(200, 40);
			this.labelSoundDuration.Name = "labelSoundDuration";
			this.labelSoundDuration.Size = new System.Drawing.Size(192, 16);
			this.labelSoundDuration.TabIndex = 72;
			this.labelSoundDuration.Text = "Recording duration: -";
			// 
			// buttonStop
			// 
			this.buttonStop.Enabled = false;
			this.buttonStop.Location = new System.Drawing.Point(216, 64);
			this.buttonStop.Name = "buttonStop";
			this.buttonStop.Size = new System.Drawing.Size(104, 24);
			this.buttonStop.TabIndex = 71;
			this.buttonStop.Text = "Stop";
			this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
			// 
			// buttonPlay
			// 
			this.buttonPlay.Enabled = false;
			this.buttonPlay.Location = new System.Drawing.Point(80, 64);
			this.buttonPlay.Name = "buttonPlay";
			this.buttonPlay.Size = new System.Drawing.Size(104, 24);
			this.buttonPlay.TabIndex = 69;
			this.buttonPlay.Text = "Playback";
			this.buttonPlay.Click += new System.EventHandler(this.buttonPlay_Click);
			// 
			// labelSize
			// 
			this.labelSize.Location = new System.Drawing.Point(200, 16);
			this.labelSize.Name = "labelSize";
			this.labelSize.Size = new System.Drawing.Size(192, 16);
			this.labelSize.TabIndex = 68;
			this.labelSize.Text = "Recording size in bytes: -";
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.Location = new System.Drawing.Point(144, 16);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new System.Drawing.Size(40, 24);
			this.buttonBrowse.TabIndex = 67;
			this.buttonBrowse.Text = "...";
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// radioButtonMemory
			// 
			this.radioButtonMemory.Location = new System.Drawing.Point(16, 40);
			this.radioButtonMemory.Name = "radioButtonMemory";
			this.radioButtonMemory.Size = new System.Drawing.Size(128, 24);
			this.radioButtonMemory.TabIndex = 66;
			this.radioButtonMemory.Text = "Record in memory";
			this.radioButtonMemory.CheckedChanged += new System.EventHandler(this.radioButtonMemory_CheckedChanged);
			// 
			// radioButtonFile
			// 
			this.radioButtonFile.Location = new System.Drawing.Point(16, 16);
			this.radioButtonFile.Name = "radioButtonFile";
			this.radioButtonFile.Size = new System.Drawing.Size(128, 24);
			this.radioButtonFile.TabIndex = 65;
			this.radioButtonFile.Text = "Record to file";
			this.radioButtonFile.CheckedChanged += new System.EventHandler(this.radioButtonFile_CheckedChanged);
			// 
			// buttonPauseRecording
			// 
			this.buttonPauseRecording.Enabled = false;
			this.buttonPauseRecording.Location = new System.Drawing.Point(224, 192);
			this.buttonPauseRecording.Name = "buttonPauseRecording";
			this.buttonPauseRecording.Size = new System.Drawing.Size(136, 32);
			this.buttonPauseRecording.TabIndex = 67;
			this.buttonPauseRecording.Text = "Pause";
			this.buttonPauseRecording.Click += new System.EventHandler(this.buttonPauseRecording_Click);
			// 
			// labelStatus
			// 
			this.labelStatus.Location = new System.Drawing.Point(184, 336);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(216, 16);
			this.labelStatus.TabIndex = 68;
			this.labelStatus.Text = "Status: Idle";
			this.labelStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(184, 352);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(216, 16);
			this.progressBar1.TabIndex = 69;
			this.progressBar1.Visible = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 376);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(560, 32);
			this.label1.TabIndex = 70;
			this.label1.Text = "Select a position, where the restarted recording session will be inserted/mixed," +
				" pressing the mouse left button or remove any position pressing the mouse right " +
				"button.";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// labelInsertionPosition
			// 
			this.labelInsertionPosition.Enabled = false;
			this.labelInsertionPosition.Location = new System.Drawing.Point(168, 488);
			this.labelInsertionPosition.Name = "labelInsertionPosition";
			this.labelInsertionPosition.Size = new System.Drawing.Size(248, 16);
			this.labelInsertionPosition.TabIndex = 71;
			this.labelInsertionPosition.Text = "Insertion position: -";
			this.labelInsertionPosition.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// timerReload
			// 
			this.timerReload.Interval = 200;
			this.timerReload.Tick += new System.EventHandler(this.timerReload_Tick);
			// 
			// pictureBoxFull
			// 
			this.pictureBoxFull.BackColor = System.Drawing.Color.Black;
			this.pictureBoxFull.Location = new System.Drawing.Point(8, 408);
			this.pictureBoxFull.Name = "pictureBoxFull";
			this.pictureBoxFull.Size = new System.Drawing.Size(568, 72);
			this.pictureBoxFull.TabIndex = 73;
			this.pictureBoxFull.TabStop = false;
			this.pictureBoxFull.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxFull_Paint);
			this.pictureBoxFull.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxFull_MouseDown);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.radioButtonMixing);
			this.groupBox4.Controls.Add(this.radioButtonInsertion);
			this.groupBox4.Location = new System.Drawing.Point(424, 232);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(152, 96);
			this.groupBox4.TabIndex = 74;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Recording restart mode";
			// 
			// radioButtonMixing
			// 
			this.radioButtonMixing.Location = new System.Drawing.Point(16, 48);
			this.radioButtonMixing.Name = "radioButtonMixing";
			this.radioButtonMixing.Size = new System.Drawing.Size(96, 24);
			this.radioButtonMixing.TabIndex = 1;
			this.radioButtonMixing.Text = "Mixing";
			this.radioButtonMixing.Click += new System.EventHandler(this.radioButtonMixing_Click);
			// 
			// radioButtonInsertion
			// 
			this.radioButtonInsertion.Location = new System.Drawing.Point(16, 24);
			this.radioButtonInsertion.Name = "radioButtonInsertion";
			this.radioButtonInsertion.Size = new System.Drawing.Size(96, 24);
			this.radioButtonInsertion.TabIndex = 0;
			this.radioButtonInsertion.Text = "Insertion";
			this.radioButtonInsertion.Click += new System.EventHandler(this.radioButtonInsertion_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(584, 509);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.pictureBoxFull);
			this.Controls.Add(this.labelInsertionPosition);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.buttonPauseRecording);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.audioSoundRecorder1);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.buttonStopRecording);
			this.Controls.Add(this.buttonStartRecording);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Simple Recorder with insertion/mixing capabilities";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.Closed += new System.EventHandler(this.Form1_Closed);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// STAThread is needed for the WinForms message loop and its dialogs; Run returns when
			// the form closes.
			Application.Run(new Form1());
		}

		/// <summary>
		/// Requires m_nCurrInputDevice to be set first. Setting SelectedIndex at the end raises
		/// comboInputChannels_SelectedIndexChanged, which writes the same channel back as the
		/// device default.
		/// </summary>
		private void UpdateInputCombos()
		{
			//----------------------------------
			// This function updates the input channels combo box 
			// for the selected input device.
			//----------------------------------
			short nChannels;
			// Cleared first so channels of the previously selected device do not remain in the
			// list.
			comboInputChannels.Items.Clear();
			nChannels = audioSoundRecorder1.GetInputDeviceChannelsCount(m_nCurrInputDevice);
			short i;
			for(i = 0; i < nChannels; i++)
			{
				string strDesc = audioSoundRecorder1.GetInputDeviceChannelDesc(m_nCurrInputDevice, i);
				comboInputChannels.Items.Add(strDesc);
			}
			// The default channel number doubles as the combo index because items were added in
			// channel order.
			m_nCurrInputChannel = audioSoundRecorder1.GetInputDeviceChannelDefault(m_nCurrInputDevice);
			comboInputChannels.SelectedIndex = m_nCurrInputChannel;

			short nIndex = (short)comboInputDevices.SelectedIndex;
			audioSoundRecorder1.GetSupportedRecordFormatsCount(nIndex);
		}

		/// <summary>
		/// Scales the analyzer bitmap to the picture box and overlays the insertion marker; it runs
		/// on every paint, so any Refresh redraws both.
		/// </summary>
		private void DrawWaveform(Graphics graphics, bool bTotal)
		{
			// Zero peaks means no analysis has finished since the last reset.
			if(m_nTotalWavePeaks == 0) {
				return;
			}
			Pen green_pen = new Pen(Color.DarkGreen, 1);

			// The HBITMAP stays in m_hBitmapFull and is released only through DeleteObject, in
			// ResetFormat, RecordingStarted, WaveAnalysisDone or Form1_Closed.
			Image imageView = Image.FromHbitmap(m_hBitmapFull);
			Bitmap bitmap = new Bitmap(imageView, pictureBoxFull.Width, pictureBoxFull.Height);
		    
			int nDestTotalWidth = pictureBoxFull.Width;
			int nDestTotalHeight = pictureBoxFull.Height;
					

			// copy bitmap into stream image display area
			graphics.DrawImage(bitmap, 0, 0, nDestTotalWidth, nDestTotalHeight);


			// One-pixel vertical line over the full height at the selected position.
			graphics.DrawLine(green_pen, m_nInsertionPosInPixels, 0, m_nInsertionPosInPixels, nDestTotalHeight);			

			// the copies of the view and the pen hold GDI+ memory, freed at each paint
			imageView.Dispose();
			bitmap.Dispose();
			green_pen.Dispose();
		}

		/// <summary>
		/// Called from the reload timer after a successful finalization; progress and the finished
		/// bitmap arrive through the WaveAnalysisStart, WaveAnalysisPerc and WaveAnalysisDone
		/// events.
		/// </summary>
		private void AnalyzeSound()
		{
			// this function starts the waveform analysis for the full sound
			// and redraws the waveform view.
			
			m_hBitmapFull = IntPtr.Zero;
			// With the handle zeroed the paint handler draws nothing, so this refresh blanks the
			// box until the analysis is done.
			pictureBoxFull.Refresh();

			//--------------------------------
			// set the analyzer with the new resolution needed for getting best performance			
			//---------------------------------
			labelStatus.Text = "Status: Analyzing waveform ...";
			// Duration in milliseconds, matching the thresholds below.
			int nDuration = audioSoundRecorder1.RecordedSound.GetDuration();

			enumAnalyzerResolutions nResolution;
			// Shorter sounds get finer resolution: for example 4500 ms selects enVeryHighRes and
			// 600000 ms (ten minutes) falls through to enMediumRes.
			if(nDuration <= 1000) { // 1 second
				nResolution = enumAnalyzerResolutions.enHighestRes;
			} else if(nDuration > 1000 && nDuration <= 10000) { // 10 seconds
				nResolution = enumAnalyzerResolutions.enVeryHighRes;
			} else if(nDuration > 10000 && nDuration <= 300000) { // 5 minutes
				nResolution = enumAnalyzerResolutions.enHighRes;
			} else {
				nResolution = enumAnalyzerResolutions.enMediumRes;
			}
			// Read, modify, write: the current settings are fetched so only the resolution
			// changes.
			WANALYZER_GENERAL_SETTINGS settings = new WANALYZER_GENERAL_SETTINGS();
			audioSoundRecorder1.DisplayWaveformAnalyzer.SettingsGeneralGet(ref settings);			
			settings.nResolution = nResolution;
			audioSoundRecorder1.DisplayWaveformAnalyzer.SettingsGeneralSet(settings);

			audioSoundRecorder1.DisplayWaveformAnalyzer.AnalyzeFullSound();
		}



		/// <summary>
		/// Discards the recorded sound and every value derived from it, and disables the insert/mix
		/// button, so the next session has to begin with Start new recording session.
		/// </summary>
		private void ResetFormat(enumEncodingFormats nFormat)
		{
			m_nOutputFormat = nFormat;
			// Forces a new browse before the next recording to file.
			m_strOutputPathname = "";
			
			buttonPauseRecording.Enabled = false;
			buttonPauseRecording.Text = "Pause";

			audioSoundRecorder1.RecordedSound.FreeMemory();

			m_nInsertionPosInPixels = 0;
			m_nInsertionPosInMs = 0;
			m_nTotalWavePeaks = 0;			
			// The handle is deleted before it is zeroed, otherwise the GDI object would no longer
			// be reachable.
			if(m_hBitmapFull != IntPtr.Zero) {
				DeleteObject(m_hBitmapFull);
			}
			m_hBitmapFull = IntPtr.Zero;			
			pictureBoxFull.Refresh();
			
			

			labelSize.Text = "Recording size in bytes: -";
			labelSoundDuration.Text = "Recording duration: -";
			labelSoundDuration.Enabled = false;
			labelInsertionPosition.Enabled = false;
			// Position is back at zero; the wording follows the selected restart mode.
			if(radioButtonInsertion.Checked) {
				labelInsertionPosition.Text = "Insertion position: " + audioSoundRecorder1.GetFormattedTime(m_nInsertionPosInMs, false, true);
			} else {
				labelInsertionPosition.Text = "Mixing position: " + audioSoundRecorder1.GetFormattedTime(m_nInsertionPosInMs, false, true);
			}

			buttonPlay.Enabled = false;
			buttonStop.Enabled = false;			
		}
		
		/// <summary>
		/// Closes at once if no input device exists. Otherwise it fills the device combo and
		/// selects device 0, which raises comboInputDevices_SelectedIndexChanged (verify plus
		/// UpdateInputCombos) before UpdateInputCombos runs again here.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
      short nDevicesCount = audioSoundRecorder1.GetInputDevicesCount();
      
      if (nDevicesCount == 0)
      {
        // The return keeps the remaining setup from running on a closing form.
        MessageBox.Show("No input device detected and/or connected: the program will now close. Please, try to plug a microphone into the sound card or an external audio device into the Line-In before launching again the program.");                               
        Close();        
        return;
      }
  
      audioSoundRecorder1.InitRecordingSystem();
      
      for(short i = 0; i < nDevicesCount; i++)
      {
        string szDevName = audioSoundRecorder1.GetInputDeviceDesc(i);                        
        comboInputDevices.Items.Add(szDevName);
      }

      // Set before SelectedIndex so the device handler's revert path already has a valid index.
      m_nCurrInputDevice = 0;
      comboInputDevices.SelectedIndex = m_nCurrInputDevice;      

      UpdateInputCombos();

			// intialize settings
			radioButtonInsertion.Checked = true;
			// Raises radioButtonFile_CheckedChanged, which runs ResetFormat before m_nOutputFormat
			// is set to WAV below.
			radioButtonFile.Checked = true;
			m_nInsertionPosInMs = 0;
			m_nOutputFormat = enumEncodingFormats.enFormatWav;
			// Setting Checked in code raises no MouseUp, so the WAV format is assigned directly
			// above instead of through radioButtonWav_MouseUp.
			radioButtonWav.Checked = true;
      // Prepares the ACM codec list that FormACMCodecs reads when the installed-codec option is
      // picked.
      audioSoundRecorder1.EncodeFormats.ACM.InitCodecs();
			m_hBitmapFull = IntPtr.Zero;
			m_nTotalWavePeaks = 0;
			m_nInsertionPosInPixels = 0;
			m_nInsertionPosInMs = 0;
		}

		/// <summary>
		/// Releases the last waveform bitmap handle, which Dispose does not touch.
		/// </summary>
		private void Form1_Closed(object sender, System.EventArgs e)
		{
			if(m_hBitmapFull != IntPtr.Zero) {
				DeleteObject(m_hBitmapFull);
			}
		}

		/// <summary>
		/// Filter and default extension come from the current output format; ACM output uses the
		/// .wav extension. Because FileName is cleared before the dialog opens, a cancel leaves it
		/// empty and the previous pathname unchanged.
		/// </summary>
		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			string szExt = "";
			switch(m_nOutputFormat) {
				case enumEncodingFormats.enFormatWav:
					saveFileDialog1.Filter = "WAV format (*.wav)|*.wav|All files (*.*)|*.*";
					szExt = ".wav";
					break;
				case enumEncodingFormats.enFormatMp3:
					saveFileDialog1.Filter = "MP3 format (*.mp3)|*.mp3|All files (*.*)|*.*";
					szExt = ".mp3";
					break;
				case enumEncodingFormats.enFormatWma:
					saveFileDialog1.Filter = "WMA format (*.wma)|*.wma|All files (*.*)|*.*";
					szExt = ".wma";
					break;
				case enumEncodingFormats.enFormatOgg:
					saveFileDialog1.Filter = "OGG Vorbis format (*.ogg)|*.ogg|All files (*.*)|*.*";
					szExt = ".ogg";
					break;
				case enumEncodingFormats.enFormatAac:
					saveFileDialog1.Filter = "AAC format (*.aac)|*.aac|All files (*.*)|*.*";
					szExt = ".aac";
					break;
				case enumEncodingFormats.enFormatACM:
					saveFileDialog1.Filter = "WAV format (*.wav)|*.wav|All files (*.*)|*.*";
					szExt = ".wav";
					break;
			}

			saveFileDialog1.FilterIndex = 0;
			saveFileDialog1.FileName = "";
			saveFileDialog1.ShowDialog();
			if(saveFileDialog1.FileName != "")
			{
				// Only a three-letter extension is recognised: "take1.mp3" gives ".mp3" and is
				// kept, while "take1" gives "ake1" and gets szExt appended, so "take1.wav" for
				// WAV.
				string szLastFourChars = saveFileDialog1.FileName.Substring(saveFileDialog1.FileName.Length-4, 4);
				szLastFourChars = szLastFourChars.ToLower();
				string szDot = szLastFourChars.Substring(0,1);

				if(szDot == ".") {
					m_strOutputPathname = saveFileDialog1.FileName; // user has explicit an extension
				} else {
					m_strOutputPathname = saveFileDialog1.FileName + szExt; // adds an extension
				}
			}
		}

		/// <summary>
		/// Always records a new sound in enRecordNew mode, replacing any earlier one. In file mode
		/// it opens the save dialog when no pathname is set and gives up if none was chosen. Button
		/// states change later, in RecordingStarted.
		/// </summary>
		private void buttonStartRecording_Click(object sender, System.EventArgs e)
		{
			labelSize.Text = "Recording size in bytes: 0";

			audioSoundRecorder1.SetRecordingMode(enumRecordingModes.enRecordNew);

			string strRecordingPathname;
  			if(radioButtonFile.Checked) {
				if(m_strOutputPathname.Length == 0) {
  					buttonBrowse_Click(sender, e);
					if(m_strOutputPathname.Length == 0) {
						return;
					}
				}				
				strRecordingPathname = m_strOutputPathname;			
			} else {
				strRecordingPathname = "";
			}
      
			// The format is applied right before starting, so the last radio choice is used.
			audioSoundRecorder1.EncodeFormats.ForRecording = m_nOutputFormat;
			// An empty pathname makes the recorder keep the sound in memory.
			audioSoundRecorder1.StartFromDirectSoundDevice(m_nCurrInputDevice, m_nCurrInputChannel, strRecordingPathname);
      
		}

		private void buttonStopRecording_Click(object sender, System.EventArgs e)
		{
			// The button and label updates happen in the RecordingStopped and finalization events
			// this triggers.
			audioSoundRecorder1.Stop();
		}

		private void buttonPlay_Click(object sender, System.EventArgs e)
		{
			audioSoundRecorder1.RecordedSound.Play();
		}

		/// <summary>
		/// The button caption serves as state: "Pause" while recording, "Resume" after
		/// RecordingPaused, and the insert or mix wording after RecordingStopped. The comparisons
		/// must match those exact strings.
		/// </summary>
		private void buttonPauseRecording_Click(object sender, System.EventArgs e)
		{
			if(buttonPauseRecording.Text == "Pause") {
				audioSoundRecorder1.Pause();
			} else if(buttonPauseRecording.Text == "Insert a new recording session" ||
					  buttonPauseRecording.Text == "Mix a new recording session") {
				
				// A position of 0 ms inserts or mixes at the beginning of the earlier session.
				if(radioButtonInsertion.Checked) {
					audioSoundRecorder1.SetRecordingMode(enumRecordingModes.enRecordInsert);
					audioSoundRecorder1.SetInsertPos(m_nInsertionPosInMs);
				} else {
					audioSoundRecorder1.SetRecordingMode(enumRecordingModes.enRecordMixing);
					audioSoundRecorder1.SetMixingPos(m_nInsertionPosInMs);
				}


				string strRecordingPathname;
				// No browse here: the same pathname as the first session is passed again, or an
				// empty string in memory mode.
				if(radioButtonFile.Checked) {		
					strRecordingPathname = m_strOutputPathname;			
				} else {
					strRecordingPathname = "";
				}
				//---------------------
				// start recording from selected device
				//---------------------				
				audioSoundRecorder1.StartFromInputDevice(strRecordingPathname);
			} else { // resume
				// Reached only when the caption reads "Resume".
				audioSoundRecorder1.Resume();
			}
		}

		private void buttonStop_Click(object sender, System.EventArgs e)
		{
			audioSoundRecorder1.RecordedSound.Stop();
		}

		private void audioSoundRecorder1_RecordingSize(object sender, AudioSoundRecorder.RecordingSizeEventArgs e)
		{
			labelSize.Text = "Recording size in bytes: " + e.nDataSize.ToString();
		}

		private void audioSoundRecorder1_RecordingStarted(object sender, System.EventArgs e)
		{							
			// Start stays disabled while recording so no new session can replace the running one.
			buttonStopRecording.Enabled = true;
			buttonStartRecording.Enabled = false;

			buttonPauseRecording.Enabled = true;
			buttonPauseRecording.Text = "Pause";

			buttonPlay.Enabled = false;
			buttonStop.Enabled = false;
						
			// With the handle freed and cleared, the paint handler draws nothing while recording.
			if(m_hBitmapFull != IntPtr.Zero) {
				DeleteObject(m_hBitmapFull);
			}
			m_hBitmapFull = IntPtr.Zero;
			pictureBoxFull.Refresh();


			// Blank until RecordingSize events report the new size.
			labelSize.Text = "Recording size in bytes: -";
			labelSoundDuration.Text = "Recording duration: -";
			labelSoundDuration.Enabled = false;
			labelStatus.Text = "Status: Recording...";
		}

		private void audioSoundRecorder1_RecordingPaused(object sender, System.EventArgs e)
		{
			// Makes the next click on this button call Resume.
			buttonPauseRecording.Text = "Resume";
			labelStatus.Text = "Status: Paused";
		}

		/// <summary>
		/// Same button states as RecordingStarted, but the waveform view is left as it is.
		/// </summary>
		private void audioSoundRecorder1_RecordingResumed(object sender, System.EventArgs e)
		{
			buttonStopRecording.Enabled = true;
			buttonStartRecording.Enabled = false;

			buttonPauseRecording.Enabled = true;
			buttonPauseRecording.Text = "Pause";

			buttonPlay.Enabled = false;
			buttonStop.Enabled = false;

			labelStatus.Text = "Status: Recording...";
		}

		/// <summary>
		/// The pause button becomes the launcher for an insert or mix session, worded by the
		/// current mode. The radio Click handlers keep that wording in sync, and the waveform
		/// reload follows separately after finalization.
		/// </summary>
		private void audioSoundRecorder1_RecordingStopped(object sender, AudioSoundRecorder.RecordingStoppedEventArgs e)
		{					
			buttonStopRecording.Enabled = false;
			buttonStartRecording.Enabled = true;			

			buttonPauseRecording.Enabled = true;
			if(radioButtonInsertion.Checked) {
				buttonPauseRecording.Text = "Insert a new recording session";
			} else {
				buttonPauseRecording.Text = "Mix a new recording session";
			}

			buttonPlay.Enabled = true;
			buttonStop.Enabled = true;

			labelStatus.Text = "Status: Idle";
		}	

		private void comboInputDevices_SelectedIndexChanged(object sender, System.EventArgs e)
		{			
			// before updating the view make sure that the newly selected device is accessible since might be used by other application
			short nIndex = (short)comboInputDevices.SelectedIndex;
			// Checks that the device can be opened before it becomes current.
			if(audioSoundRecorder1.VerifyDirectSoundInputDevice(nIndex) == enumErrorCodes.enNoError) {
				m_nCurrInputDevice = nIndex;
				UpdateInputCombos();
			} else {
				MessageBox.Show("The selected device is not accessible");
				// Setting SelectedIndex raises this handler again, now for the previous index.
				comboInputDevices.SelectedIndex = m_nCurrInputDevice;
			}
		}

		private void comboInputChannels_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_nCurrInputChannel = (short)comboInputChannels.SelectedIndex;
			// Stored as the device default, which UpdateInputCombos reads back with
			// GetInputDeviceChannelDefault.
			audioSoundRecorder1.SetInputDeviceChannelDefault(m_nCurrInputDevice, m_nCurrInputChannel);
		}

		private void pictureBoxFull_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Nothing is drawn while no bitmap exists, for example during recording.
			if(m_hBitmapFull != IntPtr.Zero) {
				DrawWaveform(e.Graphics, true);
			}
		}

		/// <summary>
		/// MouseUp fires only on real clicks; WAV can be kept in memory.
		/// </summary>
		private void radioButtonWav_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ResetFormat(enumEncodingFormats.enFormatWav);
			radioButtonMemory.Enabled = true;
		}
		
		private void radioButtonMP3_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ResetFormat(enumEncodingFormats.enFormatMp3);
			radioButtonMemory.Enabled = true;
		}

		private void radioButtonWma_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ResetFormat(enumEncodingFormats.enFormatWma);
			radioButtonMemory.Enabled = true;
		}

		private void radioButtonOgg_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ResetFormat(enumEncodingFormats.enFormatOgg);
			radioButtonMemory.Enabled = true;
		}

		/// <summary>
		/// AAC is recorded to file only: memory is disabled and file is forced. Checking
		/// radioButtonFile can raise CheckedChanged and run ResetFormat again, now with AAC already
		/// set.
		/// </summary>
		private void radioButtonAac_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ResetFormat(enumEncodingFormats.enFormatAac);
			radioButtonMemory.Enabled = false;
			radioButtonFile.Checked = true;
			radioButtonMemory.Checked = false;
		}
		
		/// <summary>
		/// Opens the codec dialog with the recorder attached; the chosen codec and format indices
		/// come back through its fields. Cancel returns to WAV.
		/// </summary>
		private void radioButtonInstalledCodec_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ResetFormat(enumEncodingFormats.enFormatACM);
			radioButtonMemory.Enabled = true;

			FormACMCodecs codecDlg = new FormACMCodecs();

			codecDlg.m_recorder = this.audioSoundRecorder1;			
			DialogResult nResult = codecDlg.ShowDialog();
			if(nResult == DialogResult.Cancel) {
				// Checking in code raises no MouseUp, so ResetFormat is called explicitly.
				radioButtonWav.Checked = true;
				ResetFormat(enumEncodingFormats.enFormatWav);
				return;
			}
			audioSoundRecorder1.EncodeFormats.ACM.EncodeMode = enumAcmEncodeModes.codecsMode;
			audioSoundRecorder1.EncodeFormats.ACM.CodecIndex = codecDlg.m_ACMCodec;
			audioSoundRecorder1.EncodeFormats.ACM.CodecFormatIndex = codecDlg.m_ACMCodecFormat;
		}

		private void audioSoundRecorder1_WaveAnalysisPerc(object sender, AudioSoundRecorder.WaveAnalysisPercEventArgs e)
		{
			// The percentage fits the ProgressBar's default 0 to 100 range.
			progressBar1.Value = (int)e.nPercentage;
		}

		private void audioSoundRecorder1_WaveAnalysisStart(object sender, System.EventArgs e)
		{
			labelStatus.Text = "Status: Analyzing waveform...";
			progressBar1.Visible = true;
			labelStatus.Refresh();
		}

		private void audioSoundRecorder1_WaveAnalysisDone(object sender, AudioSoundRecorder.WaveAnalysisDoneEventArgs e)
		{
			m_nTotalWavePeaks = e.nTotalPeaksDetected;			
			// With fewer than 545 peaks the box narrows to one pixel per peak; for example 300
			// peaks give width 300, while 2000 peaks cap it at 545.
			if(m_nTotalWavePeaks < 545) {
				pictureBoxFull.Width = (int)m_nTotalWavePeaks;
			} else {
				pictureBoxFull.Width = 545;			
			}
			

			m_fPeakDurationInMs = e.fPeakDurationInMs;
			
			//-----------------------
			// create a bitmap with the current waveform view
			// ------------------------
			if(m_hBitmapFull != IntPtr.Zero) {
				DeleteObject(m_hBitmapFull);
			}
			// Bitmap made at the final box size; the form owns the handle until DeleteObject.
			m_hBitmapFull = audioSoundRecorder1.DisplayWaveformAnalyzer.CreateMemoryBitmapView(0,-1, pictureBoxFull.Width, pictureBoxFull.Height, enumWaveformTypes.enTotalWaveform);									
			
			pictureBoxFull.Refresh();
	
			// Hidden again after analysis; WaveAnalysisStart shows it.
			progressBar1.Visible = false;
			labelStatus.Text = "Status: Idle";		
			labelStatus.Refresh();
		}

		private void pictureBoxFull_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Clicks are ignored until an analysis has reported peaks.
			if(m_nTotalWavePeaks == 0) {
				return;
			}
			switch(e.Button)
			{			
				case MouseButtons.Left  : // set selection cursor position
					m_nInsertionPosInPixels = e.X;
					labelInsertionPosition.Enabled = true;
					break;
		
				case MouseButtons.Right :	// remove selection cursor position					
                    // Right button resets the position to the start and hides the marker.
                    m_nInsertionPosInPixels = 0;
                    m_nInsertionPosInMs = 0;
					if(radioButtonInsertion.Checked) {
						labelInsertionPosition.Text = "Insertion position: " + audioSoundRecorder1.GetFormattedTime(m_nInsertionPosInMs, false, true);
					} else {
						labelInsertionPosition.Text = "Mixing position: " + audioSoundRecorder1.GetFormattedTime(m_nInsertionPosInMs, false, true);
					}
					labelInsertionPosition.Enabled = false;
					pictureBoxFull.Refresh();
					return;			
				default:
					return;								
			}
			float fDurationInMs;
			float fAdjustFactor;
			// Peaks per pixel when the box is narrower than the peak count. Example: 2000 peaks
			// and width 545 give about 3.67; with 10 ms per peak that is about 36.7 ms per pixel,
			// so a click at x = 100 gives 3669 ms after truncation.
			if(pictureBoxFull.Width < m_nTotalWavePeaks) {
				fAdjustFactor = m_nTotalWavePeaks / pictureBoxFull.Width;
			} else {
				// When there are fewer peaks than 545 the box width equals the peak count, so one
				// pixel is one peak.
				fAdjustFactor = 1;
			}
			
			fDurationInMs = m_fPeakDurationInMs * fAdjustFactor;			
                        
			m_nInsertionPosInMs = (int)(fDurationInMs * m_nInsertionPosInPixels);
			if(radioButtonInsertion.Checked) {
				labelInsertionPosition.Text = "Insertion position: " + audioSoundRecorder1.GetFormattedTime(m_nInsertionPosInMs, false, true);
			} else {
				labelInsertionPosition.Text = "Mixing position: " + audioSoundRecorder1.GetFormattedTime(m_nInsertionPosInMs, false, true);
			}
			pictureBoxFull.Refresh();
		}

		private void timerReload_Tick(object sender, System.EventArgs e)
		{
			// Runs once: the first tick disables the timer, 200 ms after a successful
			// finalization.
			timerReload.Enabled = false;
			// The sound has changed, so the old position is reset to the start before analysing
			// again.
			m_nInsertionPosInPixels = 0;
			m_nInsertionPosInMs = 0;
			if(radioButtonInsertion.Checked) {
				labelInsertionPosition.Text = "Insertion position: " + audioSoundRecorder1.GetFormattedTime(m_nInsertionPosInMs, false, true);
			} else {
				labelInsertionPosition.Text = "Mixing position: " + audioSoundRecorder1.GetFormattedTime(m_nInsertionPosInMs, false, true);
			}
			labelInsertionPosition.Enabled = false;
			AnalyzeSound();
			labelSoundDuration.Enabled = true;
			labelSoundDuration.Text = "Recording duration: " + audioSoundRecorder1.RecordedSound.GetFormattedDuration(false, true);				
		}

		private void radioButtonFile_CheckedChanged(object sender, System.EventArgs e)
		{
			// A destination switch raises CheckedChanged on both buttons, so ResetFormat runs
			// twice and the recorded sound is discarded.
			ResetFormat(m_nOutputFormat);
		}

		private void radioButtonMemory_CheckedChanged(object sender, System.EventArgs e)
		{
			ResetFormat(m_nOutputFormat);
		}

		private void audioSoundRecorder1_RecordingFinalizationDone(object sender, AudioSoundRecorder.RecordingFinalizationDoneEventArgs e)
		{
			// Only a successful finalization reloads the waveform; otherwise the view stays blank
			// from RecordingStarted.
			if(e.nResult == enumErrorCodes.enNoError) {
				// reload into memory the recorded sound
				timerReload.Enabled = true;
			}
		}

		private void audioSoundRecorder1_RecordingFinalizationStarted(object sender, System.EventArgs e)
		{
			labelStatus.Text = "Status: Finalizing recording session...";
		}

		private void radioButtonInsertion_Click(object sender, System.EventArgs e)
		{
			labelInsertionPosition.Text = "Insertion position: " + audioSoundRecorder1.GetFormattedTime(m_nInsertionPosInMs, false, true);
			// Only the insert/mix caption is swapped; "Pause" and "Resume" are left alone.
			if(buttonPauseRecording.Text == "Mix a new recording session") {
				buttonPauseRecording.Text = "Insert a new recording session";
			}
			
		}

		private void radioButtonMixing_Click(object sender, System.EventArgs e)
		{
			// Same position, relabelled for mixing; the caption is swapped the same way as in the
			// insertion handler.
			labelInsertionPosition.Text = "Mixing position: " + audioSoundRecorder1.GetFormattedTime(m_nInsertionPosInMs, false, true);			
			if(buttonPauseRecording.Text == "Insert a new recording session") {
				buttonPauseRecording.Text = "Mix a new recording session";
			}
		}
	}

}
