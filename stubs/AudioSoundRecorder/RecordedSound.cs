// Stand-in for the recorded sound of the AudioSoundRecorder control (outside code that can't be had
// here): the result of the recording sessions, held in memory, and its playback. These machines
// have no output device: playback runs in real time, and what was played is written, when it
// reaches the end or is stopped, to the WAV file named by the environment variable
// RECORDER_OUTPUT_DEVICE; unset, nothing is written.
namespace AudioSoundRecorder
{
	using System;
	using System.Diagnostics;
	using System.Windows.Forms;

	/// <summary>
	/// The recorded sound, 44100 Hz, stereo, 16 bits.
	/// </summary>
	public class RecordedSound
	{
		internal short[] m_samples = new short[0];

		private AudioSoundRecorder m_recorder;
		private Timer m_timerPlayback = new Timer();
		private Stopwatch m_watchPlayback = new Stopwatch();

		internal RecordedSound(AudioSoundRecorder recorder)
		{
			m_recorder = recorder;
			m_timerPlayback.Interval = 20;
			m_timerPlayback.Tick += new EventHandler(this.timerPlayback_Tick);
		}

		/// <summary>
		/// The duration in ms.
		/// </summary>
		public int GetDuration()
		{
			return (int)((long)m_samples.Length / 2 * 1000 / 44100);
		}

		public string GetFormattedDuration(bool bShowHours, bool bShowMs)
		{
			return m_recorder.GetFormattedTime(GetDuration(), bShowHours, bShowMs);
		}

		/// <summary>
		/// Discards the recorded sound, so that a later insert or mix starts from nothing.
		/// </summary>
		public void FreeMemory()
		{
			Stop();
			m_samples = new short[0];
		}

		public void Play()
		{
			m_watchPlayback.Restart();
			m_timerPlayback.Start();
		}

		/// <summary>
		/// Stops the playback and hands what was played to the output device.
		/// </summary>
		public void Stop()
		{
			if(!m_timerPlayback.Enabled) {
				return;
			}
			m_timerPlayback.Stop();
			string strOutputPathname = Environment.GetEnvironmentVariable("RECORDER_OUTPUT_DEVICE");
			if(!string.IsNullOrEmpty(strOutputPathname)) {
				int nPlayed = Math.Min(AudioSoundRecorder.MsToSamples(m_watchPlayback.ElapsedMilliseconds), m_samples.Length);
				AudioSoundRecorder.WriteWave(strOutputPathname, m_samples, nPlayed);
			}
		}

		private void timerPlayback_Tick(object sender, EventArgs e)
		{
			if(AudioSoundRecorder.MsToSamples(m_watchPlayback.ElapsedMilliseconds) >= m_samples.Length) {
				Stop();
			}
		}
	}
}
