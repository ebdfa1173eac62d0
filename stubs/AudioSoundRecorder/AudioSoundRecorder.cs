// Stand-in for the AudioSoundRecorder control, the outside recording library that Form1 drives and
// that can't be had here. It holds only the members that Form1 and FormACMCodecs call. These
// machines have no sound hardware: an input device is a list of WAV files named by the
// environment variable RECORDER_INPUT_DEVICES (devices separated by ';', channels by ','), each
// file one input channel, read in a loop and paced by the clock as a live input would be.
namespace AudioSoundRecorder
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;

	public enum enumErrorCodes { enNoError = 0, enErrorDeviceNotAccessible, enErrorFileWrite, enErrorEncoding }
	public enum enumRecordingModes { enRecordNew, enRecordInsert, enRecordMixing }
	public enum enumAacEncodeModes { aacMode }
	public enum enumMp3EncodeModes { mp3Cbr }
	public enum enumMp3EncodePresets { mp3PresetNone }
	public enum enumOggEncodeModes { oggVBR }
	public enum enumWmaEncodeModes { wmaModeVBR }

	public class RecordingSizeEventArgs : EventArgs { public int nDataSize; }
	public class RecordingStoppedEventArgs : EventArgs { }
	public class RecordingFinalizationDoneEventArgs : EventArgs { public enumErrorCodes nResult; }

	/// <summary>
	/// The recording control: input devices, recording sessions and the recorded sound. The format
	/// is always 44100 Hz, stereo, 16 bits.
	/// </summary>
	public class AudioSoundRecorder : System.Windows.Forms.Control
	{
		public delegate void EventHandler(object sender, System.EventArgs e);
		public delegate void RecordingSizeEventHandler(object sender, RecordingSizeEventArgs e);
		public delegate void RecordingStoppedEventHandler(object sender, RecordingStoppedEventArgs e);
		public delegate void RecordingFinalizationDoneEventHandler(object sender, RecordingFinalizationDoneEventArgs e);
		public delegate void WaveAnalysisPercEventHandler(object sender, WaveAnalysisPercEventArgs e);
		public delegate void WaveAnalysisDoneEventHandler(object sender, WaveAnalysisDoneEventArgs e);

		public event RecordingSizeEventHandler RecordingSize;
		public event EventHandler RecordingStarted;
		public event EventHandler RecordingPaused;
		public event EventHandler RecordingResumed;
		public event RecordingStoppedEventHandler RecordingStopped;
		public event EventHandler RecordingFinalizationStarted;
		public event RecordingFinalizationDoneEventHandler RecordingFinalizationDone;
		public event EventHandler WaveAnalysisStart;
		public event WaveAnalysisPercEventHandler WaveAnalysisPerc;
		public event WaveAnalysisDoneEventHandler WaveAnalysisDone;

		public string EncodeAacCustomString { get; set; }
		public enumAacEncodeModes EncodeAacMode { get; set; }
		public float EncodeAacQuality { get; set; }
		public bool EncodeAacWrapInMP4 { get; set; }
		public enumEncodingFormats EncodeFormatForCdRipping { get; set; }
		public enumEncodingFormats EncodeFormatForExporting { get; set; }
		public int EncodeMp3ABR { get; set; }
		public int EncodeMp3CBR { get; set; }
		public string EncodeMp3CustomString { get; set; }
		public bool EncodeMp3Downmix { get; set; }
		public enumMp3EncodeModes EncodeMp3Mode { get; set; }
		public enumMp3EncodePresets EncodeMp3Presets { get; set; }
		public int EncodeOggBitrate { get; set; }
		public string EncodeOggCustomString { get; set; }
		public bool EncodeOggDownmix { get; set; }
		public enumOggEncodeModes EncodeOggMode { get; set; }
		public float EncodeOggQuality { get; set; }
		public int EncodeOggResampleFreq { get; set; }
		public int EncodeWmaCBR { get; set; }
		public enumWmaEncodeModes EncodeWmaMode { get; set; }
		public int EncodeWmaVBRQuality { get; set; }
		public short SilenceThreshold { get; set; }

		private EncodeFormats m_encodeFormats = new EncodeFormats();
		private RecordedSound m_recordedSound;
		private DisplayWaveformAnalyzer m_waveformAnalyzer;

		private Dictionary<short, short> m_channelDefaults = new Dictionary<short, short>();
		private short m_nDevice;
		private short m_nChannel;
		// the device and channel of the last start

		private Timer m_timerCapture = new Timer();
		private Stopwatch m_watchSession = new Stopwatch();
		private short[] m_input;
		private int m_nInputPos;
		private List<short> m_session = new List<short>();
		private string m_strPathname;
		// the running session: its input, the samples captured so far and its output pathname

		private enumRecordingModes m_nMode;
		private int m_nInsertPosInMs;
		private int m_nMixingPosInMs;

		public AudioSoundRecorder()
		{
			m_recordedSound = new RecordedSound(this);
			m_waveformAnalyzer = new DisplayWaveformAnalyzer(this);
		}

		public EncodeFormats EncodeFormats { get { return m_encodeFormats; } }
		public RecordedSound RecordedSound { get { return m_recordedSound; } }
		public DisplayWaveformAnalyzer DisplayWaveformAnalyzer { get { return m_waveformAnalyzer; } }

		/// <summary>
		/// The format of the next recording to a file, the same value as EncodeFormats.ForRecording.
		/// </summary>
		public enumEncodingFormats EncodeFormatForRecording
		{
			get { return m_encodeFormats.ForRecording; }
			set { m_encodeFormats.ForRecording = value; }
		}

		/// <summary>
		/// Each device is the list of its channels' WAV files, read anew from RECORDER_INPUT_DEVICES.
		/// </summary>
		private static string[][] GetDevices()
		{
			string strDevices = Environment.GetEnvironmentVariable("RECORDER_INPUT_DEVICES");
			if(string.IsNullOrEmpty(strDevices)) {
				return new string[0][];
			}
			return Array.ConvertAll(strDevices.Split(';'), strDevice => strDevice.Split(','));
		}

		public short GetInputDevicesCount()
		{
			return (short)GetDevices().Length;
		}

		public string GetInputDeviceDesc(short nDevice)
		{
			return Path.GetFileName(GetDevices()[nDevice][0]);
		}

		public short GetInputDeviceChannelsCount(short nDevice)
		{
			return (short)GetDevices()[nDevice].Length;
		}

		public string GetInputDeviceChannelDesc(short nDevice, short nChannel)
		{
			return Path.GetFileName(GetDevices()[nDevice][nChannel]);
		}

		public short GetInputDeviceChannelDefault(short nDevice)
		{
			short nChannel;
			m_channelDefaults.TryGetValue(nDevice, out nChannel);
			return nChannel;
		}

		public void SetInputDeviceChannelDefault(short nDevice, short nChannel)
		{
			m_channelDefaults[nDevice] = nChannel;
		}

		/// <summary>
		/// A device records 44100 Hz, stereo, 16 bits only.
		/// </summary>
		public short GetSupportedRecordFormatsCount(short nDevice)
		{
			return 1;
		}

		/// <summary>
		/// A device is accessible when every one of its files opens as a 44100 Hz, 16 bit, stereo
		/// PCM WAV.
		/// </summary>
		public enumErrorCodes VerifyDirectSoundInputDevice(short nDevice)
		{
			foreach(string strPathname in GetDevices()[nDevice]) {
				if(ReadWave(strPathname) == null) {
					return enumErrorCodes.enErrorDeviceNotAccessible;
				}
			}
			return enumErrorCodes.enNoError;
		}

		public enumErrorCodes InitRecordingSystem()
		{
			m_timerCapture.Interval = 50;
			m_timerCapture.Tick += new System.EventHandler(this.timerCapture_Tick);
			return enumErrorCodes.enNoError;
		}

		public void SetRecordingMode(enumRecordingModes nMode)
		{
			m_nMode = nMode;
		}

		public void SetInsertPos(int nPosInMs)
		{
			m_nInsertPosInMs = nPosInMs;
		}

		public void SetMixingPos(int nPosInMs)
		{
			m_nMixingPosInMs = nPosInMs;
		}

		public enumErrorCodes StartFromDirectSoundDevice(short nDevice, short nChannel, string strPathname)
		{
			m_nDevice = nDevice;
			m_nChannel = nChannel;
			return StartFromInputDevice(strPathname);
		}

		/// <summary>
		/// Starts a session from the device and channel of the last start. The channel's file is
		/// read again from its beginning, as what a live input hears now.
		/// </summary>
		public enumErrorCodes StartFromInputDevice(string strPathname)
		{
			m_input = ReadWave(GetDevices()[m_nDevice][m_nChannel]);
			if(m_input == null || m_input.Length == 0) {
				return enumErrorCodes.enErrorDeviceNotAccessible;
			}
			m_nInputPos = 0;
			m_session.Clear();
			m_strPathname = strPathname;
			m_watchSession.Restart();
			m_timerCapture.Start();
			RecordingStarted?.Invoke(this, EventArgs.Empty);
			return enumErrorCodes.enNoError;
		}

		public void Pause()
		{
			timerCapture_Tick(this, EventArgs.Empty);
			m_watchSession.Stop();
			RecordingPaused?.Invoke(this, EventArgs.Empty);
		}

		public void Resume()
		{
			m_watchSession.Start();
			RecordingResumed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Ends the session and makes it part of the recorded sound by the recording mode, then
		/// writes the whole result to the session's pathname, if any.
		/// </summary>
		public enumErrorCodes Stop()
		{
			timerCapture_Tick(this, EventArgs.Empty);
			m_watchSession.Reset();
			m_timerCapture.Stop();
			RecordingStopped?.Invoke(this, new RecordingStoppedEventArgs());
			RecordingFinalizationStarted?.Invoke(this, EventArgs.Empty);

			short[] session = m_session.ToArray();
			short[] sound = m_recordedSound.m_samples;
			int nPos;
			switch(m_nMode) {
				case enumRecordingModes.enRecordInsert:
					nPos = Math.Min(MsToSamples(m_nInsertPosInMs), sound.Length);
					short[] result = new short[sound.Length + session.Length];
					Array.Copy(sound, result, nPos);
					Array.Copy(session, 0, result, nPos, session.Length);
					Array.Copy(sound, nPos, result, nPos + session.Length, sound.Length - nPos);
					sound = result;
					break;
				case enumRecordingModes.enRecordMixing:
					nPos = MsToSamples(m_nMixingPosInMs);
					Array.Resize(ref sound, Math.Max(sound.Length, nPos + session.Length));
					for(int i = 0; i < session.Length; i++) {
						sound[nPos + i] = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, sound[nPos + i] + session[i]));
					}
					break;
				default:
					sound = session;
					break;
			}
			m_recordedSound.m_samples = sound;

			enumErrorCodes nResult = enumErrorCodes.enNoError;
			if(!string.IsNullOrEmpty(m_strPathname)) {
				nResult = m_encodeFormats.Write(m_strPathname, sound);
			}
			RecordingFinalizationDone?.Invoke(this, new RecordingFinalizationDoneEventArgs { nResult = nResult });
			return nResult;
		}

		/// <summary>
		/// Formats a time in ms as [hh:]mm:ss[.mmm].
		/// </summary>
		public string GetFormattedTime(int nTimeInMs, bool bShowHours, bool bShowMs)
		{
			string strTime;
			if(bShowHours) {
				strTime = string.Format("{0:00}:{1:00}:{2:00}", nTimeInMs / 3600000, nTimeInMs / 60000 % 60, nTimeInMs / 1000 % 60);
			} else {
				strTime = string.Format("{0:00}:{1:00}", nTimeInMs / 60000, nTimeInMs / 1000 % 60);
			}
			if(bShowMs) {
				strTime += string.Format(".{0:000}", nTimeInMs % 1000);
			}
			return strTime;
		}

		/// <summary>
		/// Appends to the session what the input gave since it started, less the paused time.
		/// </summary>
		private void timerCapture_Tick(object sender, System.EventArgs e)
		{
			int nSamples = MsToSamples(m_watchSession.ElapsedMilliseconds);
			while(m_session.Count < nSamples) {
				m_session.Add(m_input[m_nInputPos]);
				m_nInputPos = (m_nInputPos + 1) % m_input.Length;
			}
			RecordingSize?.Invoke(this, new RecordingSizeEventArgs { nDataSize = m_session.Count * 2 });
		}

		internal void OnWaveAnalysisStart()
		{
			WaveAnalysisStart?.Invoke(this, EventArgs.Empty);
		}

		internal void OnWaveAnalysisPerc(short nPercentage)
		{
			WaveAnalysisPerc?.Invoke(this, new WaveAnalysisPercEventArgs { nPercentage = nPercentage });
		}

		internal void OnWaveAnalysisDone(int nTotalPeaksDetected, float fPeakDurationInMs)
		{
			WaveAnalysisDone?.Invoke(this, new WaveAnalysisDoneEventArgs { nTotalPeaksDetected = nTotalPeaksDetected, fPeakDurationInMs = fPeakDurationInMs });
		}

		/// <summary>
		/// The count of 16 bit stereo samples that a time in ms holds at 44100 Hz.
		/// </summary>
		internal static int MsToSamples(long nTimeInMs)
		{
			return (int)(nTimeInMs * 441 / 10 * 2);
		}

		/// <summary>
		/// Reads the samples of a 44100 Hz, 16 bit, stereo PCM WAV file; null when it isn't one.
		/// </summary>
		internal static short[] ReadWave(string strPathname)
		{
			try {
				using(BinaryReader reader = new BinaryReader(File.OpenRead(strPathname))) {
					string strHeader = Encoding.ASCII.GetString(reader.ReadBytes(12));
					if(!strHeader.StartsWith("RIFF") || !strHeader.EndsWith("WAVE")) {
						return null;
					}
					bool bFormatOk = false;
					while(true) {
						string strChunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
						int nSize = reader.ReadInt32();
						byte[] data = reader.ReadBytes(nSize + (nSize & 1));
						if(strChunk == "fmt ") {
							bFormatOk = BitConverter.ToInt16(data, 0) == 1 && BitConverter.ToInt16(data, 2) == 2 &&
								BitConverter.ToInt32(data, 4) == 44100 && BitConverter.ToInt16(data, 14) == 16;
						} else if(strChunk == "data") {
							if(!bFormatOk) {
								return null;
							}
							short[] samples = new short[nSize / 2];
							Buffer.BlockCopy(data, 0, samples, 0, samples.Length * 2);
							return samples;
						}
					}
				}
			} catch(Exception) {
				return null;
			}
		}

		/// <summary>
		/// Writes the first nCount samples as a 44100 Hz, 16 bit, stereo PCM WAV file.
		/// </summary>
		internal static void WriteWave(string strPathname, short[] samples, int nCount)
		{
			using(BinaryWriter writer = new BinaryWriter(File.Create(strPathname))) {
				writer.Write(Encoding.ASCII.GetBytes("RIFF"));
				writer.Write(36 + nCount * 2);
				writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
				writer.Write(16);
				writer.Write((short)1);
				writer.Write((short)2);
				writer.Write(44100);
				writer.Write(44100 * 4);
				writer.Write((short)4);
				writer.Write((short)16);
				writer.Write(Encoding.ASCII.GetBytes("data"));
				writer.Write(nCount * 2);
				byte[] data = new byte[nCount * 2];
				Buffer.BlockCopy(samples, 0, data, 0, data.Length);
				writer.Write(data);
			}
		}
	}
}
