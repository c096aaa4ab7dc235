using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using Cardinal.Core;
using NAudio;
using NAudio.Wave;

namespace Cardinal.Windows;

/// Talking to people over the line. Their voices come out of the speakers the computer has; what
/// you say goes in through the microphone and out at once, as fast as it comes and never getting
/// behind.
public sealed class Sound : IAsyncDisposable
{
	/// The microphone and speaker formats the protocol speaks: 48 khz, one channel, sixteen bits.
	private static readonly WaveFormat Format = new(CallLine.Rate, 16, 1);

	/// Samples to a frame: twenty milliseconds at 48 khz.
	private const int Frame = CallLine.FrameSamples;

	/// How long to listen before admitting the microphone heard nothing - long enough that one quiet
	/// frame of hum is not taken for it (Mute).
	private static readonly TimeSpan ListenEvery = TimeSpan.FromSeconds(2);

	/// A microphone with nothing louder in it than this is not behaving (Mute).
	private const int Silent = 4;

	/// The speakers in use, by number. -1 is the one the computer knows as its own default.
	public static int Output { get; private set; } = -1;

	private readonly CancellationTokenSource stop = new();
	private readonly CallLine line;
	private readonly WaveInEvent? microphone;
	private WaveOutEvent? speakers;
	private readonly System.Diagnostics.Stopwatch listened = System.Diagnostics.Stopwatch.StartNew();
	private int loudest;
	private bool quiet;
	private readonly Task sending;
	private readonly Task listening;

	/// Saying nothing is the mute - the other sides keep the call and hear silence in its place.
	public bool Muted { get; set; }

	/// Open the line, then the microphone and the speakers of this computer: what you say goes out
	/// to them, what they say comes in.
	public static async Task<Sound> StartAsync(ServiceLink service, bool group, bool video = false)
	{
		var line = await CallLine.OpenAsync(service, group);
		return new Sound(line, group, video);
	}

	/// The video of the call, if it has one (Cardinal.Core's CallVideo). A call's camera is 640 by
	/// 360, a group's 960 by 540, and a group also sends pictures, levels and keys.
	public CallVideo? Video { get; }
	private Sound(CallLine line, bool group, bool video)
	{
		this.line = line;
		if (video)
		{
			Video = group
				? new CallVideo(line.SendVideoAsync, () => Camera.Open(CallVideo.GroupWidth, CallVideo.GroupHeight), line.SendViewportAsync, null,
					new GroupSend(line.SendPictureAsync, line.SendLevelAsync, line.SendKeyAsync), line.SendCameraAsync)
				: new CallVideo(line.SendVideoAsync, () => Camera.Open(CallVideo.Width, CallVideo.Height), line.SendViewportAsync, null, null,
					line.SendCameraAsync);
		}
		// The mixer field is set by its initializer before this constructor body runs, so it is
		// already there even though it is declared further down. If Play fails, speakers stays
		// null and Trouble reports it.
		speakers = Play(mixer, Output);
		try
		{
			// Twenty-millisecond buffers hand over about one frame at a time. A buffer of 960
			// samples is 1920 bytes.
			microphone = new WaveInEvent { WaveFormat = Format, BufferMilliseconds = 20 };
			microphone.DataAvailable += OnMicrophone;
			microphone.StartRecording();
		}
		catch (Exception error) when (error is NAudio.MmException or InvalidOperationException)
		{
			microphone?.Dispose();
			microphone = null;
		}
		// The tasks start only after every field is set. ListenAsync reads Video, which is
		// assigned above.
		sending = Task.Run(SendAsync);
		listening = Task.Run(ListenAsync);
	}

	/// The devices that play sound in this computer, in the order the computer has them. Asking
	/// again finds a new one that was plugged in.
	public static List<string> Outputs()
	{
		var devices = new List<string>();
		try
		{
			// WaveOut's own DeviceCount and GetCapabilities are in NAudio.WinForms; these are the calls they make.
			for (var number = 0; number < WaveInterop.waveOutGetNumDevs(); number++)
			{
				MmException.Try(WaveInterop.waveOutGetDevCaps((IntPtr)number, out var caps, System.Runtime.InteropServices.Marshal.SizeOf<WaveOutCapabilities>()), "waveOutGetDevCaps");
				devices.Add(caps.ProductName);
			}
		}
		catch (NAudio.MmException)
		{
			// A driver out of sorts ends the list where it failed
		}
		return devices;
	}

	/// The speakers, if there are some for the line to reach.
	private static WaveOutEvent? Play(Mixer mixer, int output)
	{
		WaveOutEvent? speakers = null;
		try
		{
			// An output of -1 asks for the default device. DesiredLatency is in milliseconds.
			speakers = new WaveOutEvent { DesiredLatency = 100, DeviceNumber = output };
			speakers.Init(new Mixed(mixer));
			speakers.Play();
			return speakers;
		}
		catch (Exception error) when (error is NAudio.MmException or InvalidOperationException)
		{
			speakers?.Dispose();
			return null;
		}
	}

	/// Send what the person says over the speakers they are listening through, from this moment on.
	public void HearOn(int output)
	{
		// The choice is stored before the old speakers go, so a later call uses it even if these
		// speakers fail to open.
		Output = output;
		var old = speakers;
		// speakers is cleared first, so it is null rather than a disposed player while it is being
		// swapped, and it stays null if Play fails.
		speakers = null;
		old?.Stop();
		old?.Dispose();
		speakers = Play(mixer, output);
	}

	/// Remember where to hear the person, before the call has begun.
	public static void ChooseOutput(int output) => Output = output;

	/// What a call cannot do, if it cannot hear them or be heard: a call without a microphone or
	/// speakers, or silence once a microphone has been listened to for a while (Mute).
	public string? Trouble
	{
		get
		{
			if (microphone is null)
				return "Cardinal cannot use this computer's microphone, so they cannot hear you.";
			if (speakers is null)
				return "Cardinal cannot use this computer's speakers, so you cannot hear them.";
			// The check only happens when Trouble is read. Each window lasts at least two seconds,
			// and reading resets the loudest value, so every window is judged on its own.
			if (listened.Elapsed >= ListenEvery)
			{
				listened.Restart();
				quiet = Interlocked.Exchange(ref loudest, 0) < Silent;
			}
			return quiet ? "No sound is coming from your microphone. Check that it is on and not muted." : null;
		}
	}
	private readonly Mixer mixer = new();

	/// The microphone's frames, handed to a task that sends them: the microphone's callback never
	/// waits on the network, and when the line stops taking what is offered the oldest frame is
	/// dropped rather than allowed to build up into delay.
	private readonly Channel<short[]> frames = Channel.CreateBounded<short[]>(new BoundedChannelOptions(8)
	{
		FullMode = BoundedChannelFullMode.DropOldest,
	});
	private readonly List<short> gathered = [];

	/// The microphone's samples, gathered into frames and measured for the loudest, on the
	/// microphone's own thread.
	private void OnMicrophone(object? sender, WaveInEventArgs e)
	{
		var loud = 0;
		// Samples are two bytes each, and at + 1 keeps a stray odd byte at the end from being
		// read.
		for (var at = 0; at + 1 < e.BytesRecorded; at += 2)
		{
			var sample = BitConverter.ToInt16(e.Buffer, at);
			// The widening to int matters: Math.Abs on short.MinValue (-32768) would throw, while
			// on an int it gives 32768.
			loud = Math.Max(loud, Math.Abs((int)sample));
			// Muted sends silence in place of what the microphone hears.
			gathered.Add(Muted ? (short)0 : sample);
			if (gathered.Count == Frame)
			{
				// The copy is needed because gathered is cleared and reused. With DropOldest the
				// write does not fail for being full: at most 8 frames (160 ms) wait.
				frames.Writer.TryWrite(gathered.ToArray());
				gathered.Clear();
			}
		}
		// The loudest sound since the microphone was last listened to, which one reading a time
		// cannot add up to - a moment of nothing between the syllables is not a silent microphone
		if (loud > Volatile.Read(ref loudest)) Interlocked.Exchange(ref loudest, loud);
	}

	private async Task SendAsync()
	{
		try
		{
			// Cancelling stop ends the loop with OperationCanceledException, which is caught
			// below.
			await foreach (var pcm in frames.Reader.ReadAllAsync(stop.Token))
				await line.SendAsync(pcm, stop.Token);
		}
		catch (Exception error) when (error is OperationCanceledException or IOException) { }
	}

	/// Listening to the other sides until the call ends - their voices into the mixer, their video
	/// to Video (Cardinal.Core's CallLine).
	private async Task ListenAsync()
	{
		var video = Video;
		try
		{
			await line.ListenAsync(new MediaHeard
			{
				Sound = video is null ? mixer.Add : (from, pcm) => { mixer.Add(from, pcm); video.Spoke(from); },
				Video = video is null ? null : video.Heard,
				Viewport = video is null ? null : video.HeardViewport,
				Asked = video is null ? null : video.HeardAsked,
				Key = video is null ? null : video.HeardKey,
			}, stop.Token);
		}
		catch (Exception error) when (error is OperationCanceledException or IOException) { }
		catch (Exception error) { Log.Write($"listening to the call stopped: {error}"); }
	}

	public async ValueTask DisposeAsync()
	{
		// Cancelling first lets SendAsync and ListenAsync wind down while the devices close.
		await stop.CancelAsync();
		microphone?.StopRecording();
		microphone?.Dispose();
		speakers?.Stop();
		speakers?.Dispose();
		// The capturer ends before the line goes - its last frames are offered to a line that will
		// only drop them if it has already gone (Video).
		if (Video is not null) await Video.DisposeAsync();
		// Both tasks finish before the line is disposed, so nothing is sent on a line that has
		// gone.
		await Task.WhenAll(sending, listening);
		await line.DisposeAsync();
	}
}

/// The speakers' side of the sound - the microphone's format, so frames mix as they are played, no
/// conversion in between.
internal sealed class Mixed : IWaveProvider
{
	public Mixed(Mixer mixer)
	{
		this.mixer = mixer;
		// This must match Sound's format, 48000 Hz, 16-bit, mono, so the mixer's samples play as
		// they are.
		WaveFormat = new WaveFormat(CallLine.Rate, 16, 1);
	}

	private Mixer mixer;

	public WaveFormat WaveFormat { get; }

	public int Read(byte[] buffer, int offset, int count)
	{
		// Rounds down to whole samples, so 7 bytes asked gives 6.
		var read = count & ~1;
		// The bytes are reinterpreted as shorts in place, with no copy. The return value is the
		// full even count, so the player keeps asking for more; NAudio ends playback when Read
		// returns 0.
		mixer.Read(System.Runtime.InteropServices.MemoryMarshal.Cast<byte, short>(buffer.AsSpan(offset, read)));
		return read;
	}
}
