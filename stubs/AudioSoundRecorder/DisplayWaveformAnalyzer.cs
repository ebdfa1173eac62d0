// Stand-in for the waveform analyzer of the AudioSoundRecorder control (outside code that can't be
// had here): it finds the peaks of the recorded sound and draws them into a bitmap.
namespace AudioSoundRecorder
{
	using System;
	using System.Drawing;

	public enum enumAnalyzerResolutions { enHighestRes, enVeryHighRes, enHighRes, enMediumRes }
	public enum enumWaveformTypes { enTotalWaveform }

	public struct WANALYZER_GENERAL_SETTINGS
	{
		public enumAnalyzerResolutions nResolution;
	}

	public class WaveAnalysisPercEventArgs : EventArgs { public short nPercentage; }
	public class WaveAnalysisDoneEventArgs : EventArgs { public int nTotalPeaksDetected; public float fPeakDurationInMs; }

	/// <summary>
	/// The waveform analyzer of the recorded sound.
	/// </summary>
	public class DisplayWaveformAnalyzer
	{
		// how long one peak lasts in ms, by resolution
		private static readonly int[] m_peakDurationsInMs = { 1, 5, 10, 50 };

		private AudioSoundRecorder m_recorder;
		private WANALYZER_GENERAL_SETTINGS m_settings;
		private int[] m_peaks = new int[0];

		internal DisplayWaveformAnalyzer(AudioSoundRecorder recorder)
		{
			m_recorder = recorder;
		}

		public void SettingsGeneralGet(ref WANALYZER_GENERAL_SETTINGS settings)
		{
			settings = m_settings;
		}

		public void SettingsGeneralSet(WANALYZER_GENERAL_SETTINGS settings)
		{
			m_settings = settings;
		}

		/// <summary>
		/// Finds the peaks of the whole recorded sound: each is the largest absolute sample, of
		/// both channels, in its span.
		/// </summary>
		public void AnalyzeFullSound()
		{
			m_recorder.OnWaveAnalysisStart();
			short[] samples = m_recorder.RecordedSound.m_samples;
			int nPeakDurationInMs = m_peakDurationsInMs[(int)m_settings.nResolution];
			// 88.2 samples a ms
			int nPeaks = (int)(((long)samples.Length * 10 + 882L * nPeakDurationInMs - 1) / (882L * nPeakDurationInMs));
			m_peaks = new int[nPeaks];
			short nPercentage = -1;
			for(int nPeak = 0; nPeak < nPeaks; nPeak++) {
				if(nPeak * 100 / nPeaks != nPercentage) {
					nPercentage = (short)(nPeak * 100 / nPeaks);
					m_recorder.OnWaveAnalysisPerc(nPercentage);
				}
				int nEnd = Math.Min(AudioSoundRecorder.MsToSamples((long)(nPeak + 1) * nPeakDurationInMs), samples.Length);
				for(int i = AudioSoundRecorder.MsToSamples((long)nPeak * nPeakDurationInMs); i < nEnd; i++) {
					m_peaks[nPeak] = Math.Max(m_peaks[nPeak], Math.Abs((int)samples[i]));
				}
			}
			m_recorder.OnWaveAnalysisPerc(100);
			m_recorder.OnWaveAnalysisDone(nPeaks, nPeakDurationInMs);
		}

		/// <summary>
		/// Draws the peaks from nStartPeak to nEndPeak (-1: the last) as a light wave on black, each
		/// column as high as the largest peak that it covers, and returns the bitmap's GDI handle.
		/// </summary>
		public IntPtr CreateMemoryBitmapView(int nStartPeak, int nEndPeak, int nWidth, int nHeight, enumWaveformTypes nType)
		{
			if(nEndPeak == -1) {
				nEndPeak = m_peaks.Length - 1;
			}
			int nPeaks = nEndPeak - nStartPeak + 1;
			if(nWidth <= 0 || nHeight <= 0 || nPeaks <= 0) {
				return IntPtr.Zero;
			}
			using(Bitmap bitmap = new Bitmap(nWidth, nHeight)) {
				using(Graphics graphics = Graphics.FromImage(bitmap)) {
					graphics.Clear(Color.Black);
					for(int x = 0; x < nWidth; x++) {
						int nFirst = nStartPeak + (int)((long)x * nPeaks / nWidth);
						int nLast = Math.Max(nFirst + 1, nStartPeak + (int)((long)(x + 1) * nPeaks / nWidth));
						int nPeak = 0;
						for(int i = nFirst; i < nLast; i++) {
							nPeak = Math.Max(nPeak, m_peaks[i]);
						}
						int nHalfHeight = nPeak * nHeight / 2 / 32768;
						graphics.FillRectangle(Brushes.LightGreen, x, nHeight / 2 - nHalfHeight, 1, nHalfHeight * 2);
					}
				}
				return bitmap.GetHbitmap();
			}
		}
	}
}
