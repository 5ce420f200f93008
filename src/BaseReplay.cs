/*
 * Drives recording and playback of attached streams. While recording, each Update logs the time
 * since the start and has every active stream record a frame; while playing, every stream plays
 * one. StartPlayback ends any recording and resets the clock, so recorded times line up with play
 * time.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseReplay : MonoBehaviour
{
	public int frameCount;
	public float timestampAtStart;
	public List<float> frameTimestamps = new List<float>();
	List<BaseRecordingStream> streams = new List<BaseRecordingStream>();
	bool recording;
	bool playing;

	public void AddStream(BaseRecordingStream stream)
	{
		streams.Add(stream);
		stream.SetRecordingController(this);
	}

	public void StartRecording()
	{
		timestampAtStart = Time.time;
		frameTimestamps.Clear();
		frameCount = 0;
		playing = false;
		recording = true;
	}

	public void StopRecording()
	{
		recording = false;
		foreach (var stream in streams)
		{
			if (stream.bRecordingActive)
				stream.EndRecording();
		}
	}

	public void StartPlayback()
	{
		if (recording)
			StopRecording();
		timestampAtStart = Time.time;
		playing = true;
	}

	// The last recorded frame whose timestamp is not after the playback time.
	public int GetCurrentFrameIter()
	{
		float time = Time.time - timestampAtStart;
		int frame = 0;
		// Timestamps 0, 0.5 and 1.0 at a time of 0.7 give frame 1; an empty list gives 0.
		while (frame + 1 < frameTimestamps.Count && frameTimestamps[frame + 1] <= time)
			frame++;
		return frame;
	}

	void Update()
	{
		if (recording)
		{
			frameTimestamps.Add(Time.time - timestampAtStart);
			frameCount++;
			foreach (var stream in streams)
			{
				if (stream.bRecordingActive)
					stream.RecordFrame();
			}
		}
		else if (playing)
		{
			foreach (var stream in streams)
				stream.PlayFrame();
		}
	}
}
