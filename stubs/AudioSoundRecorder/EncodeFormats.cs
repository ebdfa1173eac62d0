// Stand-in for the encoders of the AudioSoundRecorder control (outside code that can't be had
// here). WAV is written by the control; MP3, WMA, OGG Vorbis, AAC and the ACM codecs are handed to
// Debian's ffmpeg. These machines have no Windows codec manager: EncodeAcm stands in for it with
// a few WAV-container codecs that ffmpeg has.
namespace AudioSoundRecorder
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;

	public enum enumEncodingFormats { enFormatWav, enFormatMp3, enFormatWma, enFormatOgg, enFormatAac, enFormatACM }
	public enum enumAcmEncodeModes { codecsMode }

	/// <summary>
	/// The output formats of the recordings to a file.
	/// </summary>
	public class EncodeFormats
	{
		// ffmpeg's encoder and container for MP3, WMA, OGG Vorbis and AAC, by enumEncodingFormats
		private static readonly string[] m_ffmpegArguments = { null, "-c:a libmp3lame -f mp3", "-c:a wmav2 -f asf", "-c:a libvorbis -f ogg", "-c:a aac -f adts" };

		private EncodeAcm m_acm = new EncodeAcm();

		public enumEncodingFormats ForRecording { get; set; }

		public EncodeAcm ACM { get { return m_acm; } }

		/// <summary>
		/// Writes the samples to strPathname in the format ForRecording.
		/// </summary>
		internal enumErrorCodes Write(string strPathname, short[] samples)
		{
			try {
				if(ForRecording == enumEncodingFormats.enFormatWav) {
					AudioSoundRecorder.WriteWave(strPathname, samples, samples.Length);
					return enumErrorCodes.enNoError;
				}
				string strArguments = ForRecording == enumEncodingFormats.enFormatACM ? m_acm.GetFfmpegArguments() : m_ffmpegArguments[(int)ForRecording];
				string strTempPathname = Path.GetTempFileName();
				AudioSoundRecorder.WriteWave(strTempPathname, samples, samples.Length);
				Process process = Process.Start(new ProcessStartInfo("ffmpeg", "-y -loglevel error -i \"" + strTempPathname + "\" " + strArguments + " \"" + strPathname + "\"") { UseShellExecute = false });
				process.WaitForExit();
				File.Delete(strTempPathname);
				return process.ExitCode == 0 ? enumErrorCodes.enNoError : enumErrorCodes.enErrorEncoding;
			} catch(Exception) {
				return enumErrorCodes.enErrorFileWrite;
			}
		}
	}

	/// <summary>
	/// The installed ACM codecs, each with the same few formats.
	/// </summary>
	public class EncodeAcm
	{
		// description and ffmpeg's encoder of each codec
		private static readonly string[,] m_codecTable = { { "CCITT A-Law", "pcm_alaw" }, { "CCITT u-Law", "pcm_mulaw" }, { "IMA ADPCM", "adpcm_ima_wav" } };
		// sample rate and channels of each format
		private static readonly int[,] m_formatTable = { { 8000, 1 }, { 22050, 2 } };

		private List<int> m_codecs = new List<int>();

		public enumAcmEncodeModes EncodeMode { get; set; }
		public int CodecIndex { get; set; }
		public int CodecFormatIndex { get; set; }

		/// <summary>
		/// Lists the codecs of the table that ffmpeg can encode.
		/// </summary>
		public void InitCodecs()
		{
			m_codecs.Clear();
			ProcessStartInfo info = new ProcessStartInfo("ffmpeg", "-hide_banner -encoders") { UseShellExecute = false, RedirectStandardOutput = true };
			string strEncoders = Process.Start(info).StandardOutput.ReadToEnd();
			for(int nCodec = 0; nCodec < m_codecTable.GetLength(0); nCodec++) {
				if(strEncoders.Contains(" " + m_codecTable[nCodec, 1] + " ")) {
					m_codecs.Add(nCodec);
				}
			}
		}

		public int GetCodecsCount()
		{
			return m_codecs.Count;
		}

		public string GetCodecDesc(int nCodec)
		{
			return m_codecTable[m_codecs[nCodec], 0];
		}

		public int GetCodecFormatsCount(int nCodec)
		{
			return m_formatTable.GetLength(0);
		}

		public string GetCodecFormatDesc(int nCodec, int nFormat)
		{
			return m_formatTable[nFormat, 0] + " Hz, " + (m_formatTable[nFormat, 1] == 1 ? "Mono" : "Stereo");
		}

		internal string GetFfmpegArguments()
		{
			return "-c:a " + m_codecTable[m_codecs[CodecIndex], 1] + " -ar " + m_formatTable[CodecFormatIndex, 0] + " -ac " + m_formatTable[CodecFormatIndex, 1] + " -f wav";
		}
	}
}
