/*
 * Each test points RECORDER_INPUT_DEVICES at WAV files it has just made, opens Form1, and works
 * its private controls and fields through reflection. It pumps the message loop so the form's
 * timers run on the test thread. A timer armed with OnDialog answers modal boxes. Results are
 * checked from WAV samples read off disk, from ffprobe for encoded files, and from the file that
 * playback writes.
 */
namespace InsertRecAtPos.Tests
{
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Threading;
	using System.Windows.Forms;
	using NUnit.Framework;

	/// <summary>
	/// Drives Form1 as a user does, with WAV files made by ffmpeg as the stand-in input device.
	/// </summary>
	[TestFixture]
	public class Form1Tests
	{
		private string m_strDir;
		private string m_strOutputDevice;
		private Form1 m_form;
		private string m_strMessage;
		private Exception m_exception;

		[SetUp]
		public void SetUp()
		{
			m_strDir = Path.Combine(Path.GetTempPath(), "InsertRecAtPosTests");
			Directory.CreateDirectory(m_strDir);
			m_strOutputDevice = Path.Combine(m_strDir, "played.wav");
			// Playback writes this file, so removing it keeps an earlier test's output from being
			// checked.
			File.Delete(m_strOutputDevice);
			Environment.SetEnvironmentVariable("RECORDER_OUTPUT_DEVICE", m_strOutputDevice);
			m_strMessage = null;
			m_exception = null;
			// Handler exceptions that Windows Forms sends to this static event would not fail the
			// test by themselves; TearDown asserts on them.
			Application.ThreadException += Application_ThreadException;
		}

		[TearDown]
		public void TearDown()
		{
			// closing frees the waveform bitmap, which must raise no error
			if(m_form != null && !m_form.IsDisposed) {
				m_form.Close();
			}
			Application.ThreadException -= Application_ThreadException;
			Assert.IsNull(m_exception, "an event handler of the program failed");
		}

		private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			m_exception = e.Exception;
		}

		[Test]
		public void Start_ListsTheDeviceAndItsChannels()
		{
			// A comma makes both files channels of one device, whose description is its first
			// channel's file name.
			Open(Wave("a.wav", "0.1", 1) + "," + Wave("b.wav", "0.3", 1));
			CollectionAssert.AreEqual(new string[] { "a.wav" }, Get<ComboBox>("comboInputDevices").Items);
			CollectionAssert.AreEqual(new string[] { "a.wav", "b.wav" }, Get<ComboBox>("comboInputChannels").Items);
			Assert.AreEqual(0, Get<ComboBox>("comboInputChannels").SelectedIndex);
		}

		[Test]
		public void Start_InaccessibleDeviceKeepsTheFirst()
		{
			// A semicolon makes a second device whose file is never created, so verifying that
			// device fails.
			Open(Wave("a.wav", "0.1", 1) + ";" + Path.Combine(m_strDir, "missing.wav"));
			// Armed before the selection, because the message box is modal and the setter doesn't
			// return until it closes.
			OnDialog(CloseMessage);
			Get<ComboBox>("comboInputDevices").SelectedIndex = 1;
			Assert.AreEqual("The selected device is not accessible", m_strMessage);
			Assert.AreEqual(0, Get<ComboBox>("comboInputDevices").SelectedIndex);
		}

		[Test]
		public void Start_WithoutInputDeviceSaysSoAndCloses()
		{
			// Armed before Open because the message comes up while the form starts; an empty
			// variable gives no devices.
			OnDialog(CloseMessage);
			Open("");
			StringAssert.StartsWith("No input device detected", m_strMessage);
			Assert.IsTrue(m_form.IsDisposed);
		}

		[Test]
		public void Record_InMemoryHoldsTheTimeItRan()
		{
			Open(Wave("a.wav", "0.3", 1));
			Click("radioButtonMemory");
			long nMs = Record("buttonStartRecording", 800);
			// The 60 ms tolerance absorbs the gap between this test's stopwatch and the recorder's
			// clock.
			Assert.AreEqual(nMs, Get<AudioSoundRecorder.AudioSoundRecorder>("audioSoundRecorder1").RecordedSound.GetDuration(), 60);
		}

		[Test]
		public void Record_ToWavFileHoldsTheChosenChannel()
		{
			Open(Wave("a.wav", "0.1", 1) + "," + Wave("b.wav", "0.3", 1));
			Get<ComboBox>("comboInputChannels").SelectedIndex = 1;
			string strPathname = Output("take.wav");
			long nMs = Record("buttonStartRecording", 700);
			short[] samples = Samples(strPathname);
			short nChannelSample = Samples(Path.Combine(m_strDir, "b.wav"))[0];
			// At 44100 Hz stereo there are 88.2 interleaved samples per ms, so 700 ms gives 61740
			// samples.
			Assert.AreEqual(nMs, samples.Length / 88.2, 60);
			// Each input is a constant, so every sample must equal channel b's first sample.
			Assert.IsTrue(Array.TrueForAll(samples, n => n == nChannelSample));
		}

		[Test]
		public void PauseAndResume_LeaveThePausedTimeOut()
		{
			Open(Wave("a.wav", "0.3", 1));
			Click("radioButtonMemory");
			Click("buttonStartRecording");
			Pump(400);
			Click("buttonPauseRecording");
			Assert.AreEqual("Status: Paused", Get<Label>("labelStatus").Text);
			Pump(600);
			Click("buttonPauseRecording");
			Assert.AreEqual("Status: Recording...", Get<Label>("labelStatus").Text);
			Pump(350);
			Stop();
			// Recorded time is 50 (start click) + 400 + 50 (resume click) + 350 = 850 ms; the 650
			// ms paused are left out.
			Assert.AreEqual(850, Get<AudioSoundRecorder.AudioSoundRecorder>("audioSoundRecorder1").RecordedSound.GetDuration(), 120);
		}

		[Test]
		public void Insert_PutsTheNewSessionAtTheClickedPosition()
		{
			string strInput = Wave("a.wav", "0.1", 1);
			Open(strInput);
			string strPathname = Output("take.wav");
			Record("buttonStartRecording", 1000);
			int nFirstLength = Samples(strPathname).Length;
			// This is the same conversion as MsToSamples: 500 ms gives 500 * 441 / 10 * 2 = 44100.
			int nPos = ClickWaveform(MouseButtons.Left, 2) * 441 / 10 * 2;
			short nFirst = Samples(strInput)[0];
			// Rewrites the input file; the next start reads it anew, so the second session carries
			// the new constant.
			short nSecond = Samples(Wave("a.wav", "0.3", 1))[0];
			Record("buttonPauseRecording", 400);

			short[] samples = Samples(strPathname);
			short[] expected = new short[samples.Length];
			for(int i = 0; i < expected.Length; i++) {
				// The inserted block is as long as the file grew. For example, nPos 44100 and a
				// growth of 35280 put nSecond at 44100..79379 and nFirst everywhere else.
				expected[i] = i >= nPos && i < nPos + samples.Length - nFirstLength ? nSecond : nFirst;
			}
			CollectionAssert.AreEqual(expected, samples);
		}

		[Test]
		public void Mix_AddsTheNewSessionAtTheClickedPositionClippedAndLonger()
		{
			// The constants 0.6 and 0.5 sum past full scale, so every overlapped sample clips to
			// short.MaxValue.
			string strInput = Wave("a.wav", "0.6", 1);
			Open(strInput);
			string strPathname = Output("take.wav");
			Record("buttonStartRecording", 600);
			int nFirstLength = Samples(strPathname).Length;
			Click("radioButtonMixing");
			// At a third of a 600 ms sound, a 500 ms mix ends near 700 ms, past the end, so the
			// sound must grow.
			int nPos = ClickWaveform(MouseButtons.Left, 3) * 441 / 10 * 2;
			Assert.AreEqual("Mix a new recording session", Get<Button>("buttonPauseRecording").Text);
			short nFirst = Samples(strInput)[0];
			short nSecond = Samples(Wave("a.wav", "0.5", 1))[0];
			Record("buttonPauseRecording", 500);

			short[] samples = Samples(strPathname);
			Assert.Greater(samples.Length, nFirstLength);
			for(int i = 0; i < samples.Length; i++) {
				// Before nPos only the first take remains, from nPos to the old end the clipped
				// sum, and after it only the new take.
				short nExpected = i < nPos ? nFirst : (i < nFirstLength ? short.MaxValue : nSecond);
				Assert.AreEqual(nExpected, samples[i], "sample " + i);
			}
		}

		[Test]
		public void Record_EncodedFormatsAreWrittenInTheirCodecs()
		{
			Open(Wave("a.wav", "0.3", 1));
			// Pairs each radio button with the codec name that ffprobe reports for it.
			string[,] formats = { { "radioButtonMP3", "mp3" }, { "radioButtonWma", "wmav2" }, { "radioButtonOgg", "vorbis" }, { "radioButtonAac", "aac" } };
			for(int nFormat = 0; nFormat < formats.GetLength(0); nFormat++) {
				Click(formats[nFormat, 0]);
				// the container follows the format, whatever the extension
				string strPathname = Output("take" + nFormat + ".wav");
				long nMs = Record("buttonStartRecording", 700);
				// The nw=1 option drops the section wrappers and leaves plain key=value lines.
				string strProbe = Run("ffprobe", "-v error -show_entries stream=codec_name:format=duration -of default=nw=1 " + strPathname);
				StringAssert.Contains("codec_name=" + formats[nFormat, 1] + "\n", strProbe);
				Assert.AreEqual(nMs / 1000.0, double.Parse(strProbe.Substring(strProbe.IndexOf("duration=") + 9)), 0.15, formats[nFormat, 1]);
			}
			Assert.IsFalse(Get<RadioButton>("radioButtonMemory").Enabled);
			Assert.IsTrue(Get<RadioButton>("radioButtonFile").Checked);
		}

		[Test]
		public void Record_AcmCodecAndFormatChosenInTheDialog()
		{
			Open(Wave("a.wav", "0.3", 1));
			OnDialog(dialog => Get<Button>(dialog, "buttonCancel").PerformClick());
			Click("radioButtonInstalledCodec");
			// Cancelling the codec dialog falls back to WAV.
			Assert.IsTrue(Get<RadioButton>("radioButtonWav").Checked);

			int nCodecs = 0;
			OnDialog(dialog => {
				nCodecs = Get<ComboBox>(dialog, "comboCodecs").Items.Count;
				// The codec must be set first, because changing it refills comboFormats and would
				// drop a format chosen before.
				Get<ComboBox>(dialog, "comboCodecs").SelectedItem = "IMA ADPCM";
				Get<ComboBox>(dialog, "comboFormats").SelectedItem = "22050 Hz, Stereo";
				Get<Button>(dialog, "buttonOK").PerformClick();
			});
			Click("radioButtonInstalledCodec");
			Assert.AreEqual(3, nCodecs);
			string strPathname = Output("take.wav");
			Record("buttonStartRecording", 500);
			string strProbe = Run("ffprobe", "-v error -show_entries stream=codec_name,sample_rate,channels -of default=nw=1 " + strPathname);
			Assert.AreEqual("codec_name=adpcm_ima_wav\nsample_rate=22050\nchannels=2\n", strProbe);
		}

		[Test]
		public void Playback_PlaysTheRecordedSoundToTheEndOrUntilStopped()
		{
			Open(Wave("a.wav", "0.3", 1));
			string strPathname = Output("take.wav");
			Record("buttonStartRecording", 600);
			short[] recorded = Samples(strPathname);
			// Converts stereo samples to ms: 52920 samples are 26460 frames, which is 600 ms at
			// 44100 Hz.
			int nMs = recorded.Length / 2 * 1000 / 44100;
			Assert.AreEqual(string.Format("Recording duration: 00:00.{0:000}", nMs), Get<Label>("labelSoundDuration").Text);

			Click("buttonPlay");
			// Pumping 200 ms past the end lets the playback timer see the end and write the whole
			// sound to the output file.
			Pump(nMs + 200);
			CollectionAssert.AreEqual(recorded, Samples(m_strOutputDevice));

			Click("buttonPlay");
			Pump(200);
			Click("buttonStop");
			// About 250 ms were played (50 from the click + 200) of a roughly 600 ms take, so
			// under half.
			Assert.Less(Samples(m_strOutputDevice).Length, recorded.Length / 2);

			Click("radioButtonMP3");
			Assert.AreEqual("Recording duration: -", Get<Label>("labelSoundDuration").Text);
			Assert.IsFalse(Get<Button>("buttonPlay").Enabled);
		}

		[Test]
		public void Waveform_ShowsTheSoundAndClicksSetThePosition()
		{
			// Gives 0.5 for the first half second and silence after; ffmpeg's filter syntax needs
			// the commas escaped.
			Open(Wave("a.wav", "if(lt(t\\,0.5)\\,0.5\\,0)", 2));
			Click("radioButtonMemory");
			Record("buttonStartRecording", 1000);
			PictureBox pictureBox = Get<PictureBox>("pictureBoxFull");
			Bitmap view = new Bitmap(Image.FromHbitmap(Get<IntPtr>("m_hBitmapFull")));
			// At one fifth (about 200 ms) the wave is loud; at four fifths (about 800 ms) it is
			// silent, so the pixel is pure black.
			Assert.AreNotEqual(Color.Black.ToArgb(), view.GetPixel(view.Width / 5, view.Height / 2).ToArgb());
			Assert.AreEqual(Color.Black.ToArgb(), view.GetPixel(view.Width * 4 / 5, view.Height / 2).ToArgb());
			// each repaint frees what it draws with, so repaints hold no more memory
			long nBeforeBytes = Process.GetCurrentProcess().WorkingSet64;
			for(int i = 0; i < 300; i++) {
				pictureBox.Refresh();
			}
			// 30 << 20 is the 30 MiB of growth allowed over 300 repaints.
			Assert.Less(Process.GetCurrentProcess().WorkingSet64 - nBeforeBytes, 30 << 20);

			int nDuration = Get<AudioSoundRecorder.AudioSoundRecorder>("audioSoundRecorder1").RecordedSound.GetDuration();
			ClickWaveform(MouseButtons.Left, 2);
			TimeSpan pos = TimeSpan.ParseExact(Get<Label>("labelInsertionPosition").Text.Replace("Insertion position: ", ""), @"mm\:ss\.fff", null);
			// The tolerance is two pixels' worth of time plus 5 ms: 1000 ms over 500 px gives 9
			// ms.
			Assert.AreEqual(nDuration / 2, pos.TotalMilliseconds, 2.0 * nDuration / pictureBox.Width + 5);
			ClickWaveform(MouseButtons.Right, 2);
			Assert.AreEqual("Insertion position: 00:00.000", Get<Label>("labelInsertionPosition").Text);
		}

		private void Open(string strInputDevices)
		{
			// Set before the form is built, since devices are read from this variable.
			Environment.SetEnvironmentVariable("RECORDER_INPUT_DEVICES", strInputDevices);
			m_form = new Form1();
			m_form.Show();
			Pump(100);
		}

		private T Get<T>(string strField)
		{
			return Get<T>(m_form, strField);
		}

		private static T Get<T>(object owner, string strField)
		{
			// Looks fields up by name, public or not; a misspelt name gives a null FieldInfo and a
			// NullReferenceException.
			return (T)owner.GetType().GetField(strField, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
		}

		/// <summary>
		/// Chooses a pathname for file mode, as the browse dialog does.
		/// </summary>
		private string Output(string strName)
		{
			string strPathname = Path.Combine(m_strDir, strName);
			// Sets the path that the browse dialog would store, so no file dialog opens.
			typeof(Form1).GetField("m_strOutputPathname", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m_form, strPathname);
			return strPathname;
		}

		private void Click(string strControl)
		{
			ButtonBase button = Get<ButtonBase>(strControl);
			if(button is Button) {
				((Button)button).PerformClick();
			} else {
				((RadioButton)button).PerformClick();
				// The mouse-up is raised too, so handlers on that event run as after a real click.
				Raise(button, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
			}
			// Each click is followed by 50 ms of pumping, which Record and the pause test count in
			// their timings.
			Pump(50);
		}

		/// <summary>
		/// Clicks the waveform at 1/nPart of its width and gives the position that Form1 keeps.
		/// </summary>
		private int ClickWaveform(MouseButtons nButton, int nPart)
		{
			PictureBox pictureBox = Get<PictureBox>("pictureBoxFull");
			Raise(pictureBox, "OnMouseDown", new MouseEventArgs(nButton, 1, pictureBox.Width / nPart, 10, 0));
			return Get<int>("m_nInsertionPosInMs");
		}

		private static void Raise(Control control, string strMethod, EventArgs e)
		{
			typeof(Control).GetMethod(strMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
		}

		/// <summary>
		/// Clicks a button that starts a session, records for about nMs, stops, waits until the
		/// recorded sound is reloaded, and gives the time that the session ran.
		/// </summary>
		private long Record(string strButton, int nMs)
		{
			Stopwatch watch = Stopwatch.StartNew();
			Click(strButton);
			// Click already pumped 50 ms, so the session runs about nMs in all.
			Pump(nMs - 50);
			long nRanMs = watch.ElapsedMilliseconds;
			Stop();
			return nRanMs;
		}

		/// <summary>
		/// Stops the session and waits until the recorded sound is reloaded.
		/// </summary>
		private void Stop()
		{
			Click("buttonStopRecording");
			Stopwatch watch = Stopwatch.StartNew();
			// Waits up to 10 s for the reload and leaves as soon as the label is enabled.
			while(!Get<Label>("labelSoundDuration").Enabled && watch.ElapsedMilliseconds < 10000) {
				Pump(20);
			}
			Assert.IsTrue(Get<Label>("labelSoundDuration").Enabled, "the recorded sound was not reloaded");
		}

		private static void Pump(int nMs)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while(watch.ElapsedMilliseconds < nMs) {
				// DoEvents runs the Windows Forms timers of the form and recorder on this thread;
				// without it those timers never fire.
				Application.DoEvents();
				Thread.Sleep(5);
			}
		}

		/// <summary>
		/// Answers the next modal dialog, from a timer that runs in its message loop.
		/// </summary>
		private void OnDialog(Action<Form> answer)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			// A Windows Forms timer ticks on this thread, so it keeps firing inside the dialog's
			// modal loop.
			timer.Tick += delegate {
				foreach(Form dialog in Application.OpenForms) {
					if(dialog.Modal) {
						timer.Stop();
						answer(dialog);
						return;
					}
				}
			};
			timer.Start();
		}

		private void CloseMessage(Form messageBox)
		{
			m_strMessage = Get<string>(messageBox, "msgbox_text");
			messageBox.Close();
		}

		/// <summary>
		/// Makes a one-second-or-more stereo WAV whose samples follow an ffmpeg expression of t.
		/// </summary>
		private string Wave(string strName, string strExpression, int nSeconds)
		{
			string strPathname = Path.Combine(m_strDir, strName);
			// aevalsrc gets the same expression for both channels, split by '|', at 44100 Hz for
			// nSeconds; -y overwrites files from earlier tests.
			Run("ffmpeg", "-v error -y -f lavfi -i \"aevalsrc=" + strExpression + "|" + strExpression + ":s=44100:d=" + nSeconds + "\" -fflags +bitexact " + strPathname);
			return strPathname;
		}

		/// <summary>
		/// The samples of a WAV file with a 44 byte header.
		/// </summary>
		private static short[] Samples(string strPathname)
		{
			byte[] data = File.ReadAllBytes(strPathname);
			// A 44 byte header leaves (length - 44) / 2 samples of 16 bits.
			short[] samples = new short[(data.Length - 44) / 2];
			Buffer.BlockCopy(data, 44, samples, 0, samples.Length * 2);
			return samples;
		}

		private static string Run(string strFile, string strArguments)
		{
			ProcessStartInfo info = new ProcessStartInfo(strFile, strArguments) { UseShellExecute = false, RedirectStandardOutput = true };
			using(Process process = Process.Start(info)) {
				// The output is read before WaitForExit so that a full pipe can't stall the
				// process.
				string strOutput = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return strOutput;
			}
		}
	}
}
