using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ReplayTests : SceneTest
{
	class S : BaseRecordingStream
	{
		public string e = "";
		public S()
		{
			frames = new List<Frame>();
			OnStarted = () => e += "S";
			OnStartedPlayback = () => e += "P";
			OnFinished = () => e += "F";
			OnFinishedPlayback = () => e += "E";
		}
		public override void RecordFrame() { base.RecordFrame(); frames.Add(new Frame()); }
		public override void Interpolate(Frame a, Frame b, float t, float ft)
		{
			int i = frames.IndexOf(a);
			e += (frames[i + 1] == b && Math.Abs(t - .5f) < .01f ? i : -1) + ",";
		}
		public List<int> R { get { return startStopFrames; } }
		public float[] W(BinaryWriter w) { int n; float[] t; WriteTimeStamps(w, out n, out t); return t; }
		public float[] Rd(BinaryReader r) { int n; float[] t; ReadTimeStamps(r, out n, out t); return t; }
	}

	BrakesReplayManager m;

	// Records frames 0-9 and 15-19 of 20.
	S Rec()
	{
		var s = new S();
		m = new GameObject("Replay").AddComponent<BrakesReplayManager>();
		m.AddStream(s);
		m.StartRecording();
		s.StartRecording();
		Host.Frames(10);
		s.EndRecording();
		Host.Frames(5);
		s.StartRecording();
		Host.Frames(5);
		m.StopRecording();
		return s;
	}

	// Plays half a frame late, so each playback time lies mid-way between two recorded frames.
	void Play()
	{
		m.StartPlayback();
		m.timestampAtStart -= 1 / 120f;
		Host.Frames(25);
	}

	[Fact]
	public void RecordsSessionsAsRanges()
	{
		var s = Rec();
		Assert.Equal(new[] { 0, 10, 15, 20 }, s.R);
		Assert.Equal(15, s.frames.Count);
		Assert.Equal(20, m.frameTimestamps.Count);
		Assert.Equal(20 / 60f, m.frameTimestamps[19], 3);
	}

	[Fact]
	public void PlaysRangesWithCallbacks()
	{
		var s = Rec();
		Play();
		Assert.Equal("SP0,1,2,3,4,5,6,7,8,FSP10,11,12,13,FE", s.e);
		s.e = "";
		s.bIgnoreResults = true;
		Play();
		Assert.Equal("SPFSPFE", s.e);
	}

	[Fact]
	public void TimeStampsRoundTrip()
	{
		var s = Rec();
		var ms = new MemoryStream();
		var w = s.W(new BinaryWriter(ms));
		Assert.Equal(10, ms.Length);
		ms.Position = 0;
		Assert.Equal(w, s.Rd(new BinaryReader(ms)));
		Assert.Equal(new[] { 0, 10, 15, 20 }, s.R);
		Assert.Equal(15, w.Length);
		Assert.Equal(m.frameTimestamps[15], w[10]);
	}
}
