/*
 * Records and plays back a 20-frame session through BrakesReplayManager, using a stream that logs
 * its callbacks as letters and its interpolations as frame indices. Record leaves a five-frame gap
 * in the stream's recording. The tests check how that gap shows in the start and stop list, in the
 * playback callbacks and in the timestamp format that is written and read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ReplayTests : SceneTest
{
	/// <summary>
	/// The callbacks append S and F for recording start and end, and P and E for playback start and
	/// end, so the events string keeps their order.
	/// </summary>
	class RecordingStream : BaseRecordingStream
	{
		public string events = "";
		public RecordingStream()
		{
			frames = new List<Frame>();
			OnStarted = () => events += "S";
			OnStartedPlayback = () => events += "P";
			OnFinished = () => events += "F";
			OnFinishedPlayback = () => events += "E";
		}
		public override void RecordFrame() { base.RecordFrame(); frames.Add(new Frame()); }
		public override void Interpolate(Frame first, Frame second, float interpolation, float frametime)
		{
			int index = frames.IndexOf(first);
			// Logs first's index when second is the very next stream frame and playback sits
			// half-way between them, otherwise -1, so a skipped or misplaced pair shows in the
			// string.
			events += (frames[index + 1] == second && Math.Abs(interpolation - .5f) < .01f ? index : -1) + ",";
		}
		public List<int> StartStopFrames { get { return startStopFrames; } }
		public float[] WriteTimes(BinaryWriter writer) { int count; float[] timestamps; WriteTimeStamps(writer, out count, out timestamps); return timestamps; }
		public float[] ReadTimes(BinaryReader reader) { int count; float[] timestamps; ReadTimeStamps(reader, out count, out timestamps); return timestamps; }
	}

	BrakesReplayManager manager;

	// Records frames 0-9 and 15-19 of 20.
	RecordingStream Record()
	{
		var stream = new RecordingStream();
		manager = new GameObject("Replay").AddComponent<BrakesReplayManager>();
		manager.AddStream(stream);
		manager.StartRecording();
		stream.StartRecording();
		Host.Frames(10);
		stream.EndRecording();
		Host.Frames(5);
		stream.StartRecording();
		Host.Frames(5);
		manager.StopRecording();
		return stream;
	}

	// Plays half a frame late, so each playback time lies mid-way between two recorded frames.
	void Play()
	{
		manager.StartPlayback();
		manager.timestampAtStart -= 1 / 120f;
		Host.Frames(25);
	}

	[Fact]
	public void RecordsSessionsAsRanges()
	{
		var stream = Record();
		// Start and stop are stored as pairs of manager frame numbers, 0 to 10 and 15 to 20, while
		// the stream holds only the 15 frames it recorded.
		Assert.Equal(new[] { 0, 10, 15, 20 }, stream.StartStopFrames);
		Assert.Equal(15, stream.frames.Count);
		Assert.Equal(20, manager.frameTimestamps.Count);
		// The manager stamps all 20 frames at 1/60 s apart, the last one at 20/60.
		Assert.Equal(20 / 60f, manager.frameTimestamps[19], 3);
	}

	[Fact]
	public void PlaysRangesWithCallbacks()
	{
		var stream = Record();
		Play();
		// The first range interpolates pairs starting at 0 through 8, then F, S and P mark the
		// jump across the gap, pairs resume at stream index 10 through 13, and E ends playback; a
		// range's last frame starts no pair.
		Assert.Equal("SP0,1,2,3,4,5,6,7,8,FSP10,11,12,13,FE", stream.events);
		stream.events = "";
		stream.bIgnoreResults = true;
		Play();
		// With bIgnoreResults set, the range callbacks still fire but Interpolate is never called.
		Assert.Equal("SPFSPFE", stream.events);
	}

	[Fact]
	public void TimeStampsRoundTrip()
	{
		var stream = Record();
		var memory = new MemoryStream();
		var written = stream.WriteTimes(new BinaryWriter(memory));
		// Fifteen timestamps fit in 10 bytes, so they are not written as one float each.
		Assert.Equal(10, memory.Length);
		memory.Position = 0;
		Assert.Equal(written, stream.ReadTimes(new BinaryReader(memory)));
		// Reading the times back also restores the same start and stop list.
		Assert.Equal(new[] { 0, 10, 15, 20 }, stream.StartStopFrames);
		Assert.Equal(15, written.Length);
		// Stream timestamp 10, the first of the second range, is the manager's stamp for frame 15.
		Assert.Equal(manager.frameTimestamps[15], written[10]);
	}
}
