using System.IO;
using System.Collections.Generic;
using UnityEngine;

/* Usage:
 * - override both RecordFrame and PlayFrame functions to do anything useful with it,
 * 	 	they are what are run every frame in the controller while recording or replaying respectively.
 * - RecordFrame should be assigned a time, and should record any values at all as it will 
 *   	all be done on a single thread which should be very fast to record.
 * - PlayFrame should handle multiple frame tween values to support fps independant recording.
 * - These functions can read from and write to any variables in any way you like, 
 * 		as long as read only variables are only used in RecordFrame, and write only
 * 		variables are only used in PlayFrame.
 * 
 * - Read and Write functions allow you to set the variables which will be stored in your
 * 		file extension for replaying it back in editor after you've replayed forward in game.
 */

public class BaseRecordingStream
{
	public enum FrameInterpolationState
	{
		BEFORE_PLAYBACK, DURING_PLAYBACK, AFTER_PLAYBACK,
	}

	public class Frame
	{
		public Frame()
		{
		}
	}

	public List<Frame> frames;
	protected BaseReplay controller;
	public bool bIgnoreResults = false;

	//preserves previously played state, so that when we are replaying frames who are beyond interpolation range of a recording stream we delegate the correct method call
	private FrameInterpolationState lastFrameInterpolationState = FrameInterpolationState.BEFORE_PLAYBACK;

	/* This bool is used in RecordingController to call RecordFrame,
	 * and prevents PlayFrame firing during recording
	 * now made public so subclasses can handle custom US_LifeTime recording cases. 
	 */
	public bool bReturnPhysics = true;

	public bool bFirstFrameSet = false;
	public bool bLastFrameSet = false;

	public System.Action OnStartedPlayback;
	public System.Action OnFinishedPlayback;
	public System.Action OnStarted;
	public System.Action OnFinished;

	private bool _bRecordingActive = false;							// ReplayController will call this.EndRecording if we are in recording mode, but _bRecordingActive becomes false - indicating we just recorded the very last frame.

	private int firstTimeStampIdx = -1;
	private int lastTimeStampIdx = -1;

	protected List<int> startStopFrames = new List<int>();

	public void SetRecordingController(BaseReplay controller)
	{
		this.controller = controller;
	}

	/* When tiping, slow motion stops, fight times start, etc all start new
	 * recordings of the same type, and we need the playback to return
	 * exactly what happened in that recording session each time
	 */
	public virtual void RecordFrame()
	{
		// The first recorded frame starts one frame back, because frameCount has already advanced
		// for the current frame.
		if (firstTimeStampIdx == -1)
		{
			firstTimeStampIdx = controller.frameCount - 1; // frameCount is incremented by the main thread
		}
		lastTimeStampIdx = controller.frameCount;
	}

	/// <summary>
	/// Closes the current session as a [start, stop) pair. startStopFrames holds these pairs back
	/// to back, so its even indices are starts.
	/// </summary>
	private void PushAnyPendingFrameIndexes()
	{
		if (firstTimeStampIdx == -1 || lastTimeStampIdx == -1)
		{
			return; // could have just been notified about end recording immediately after another streams RecordingStart event
		}
		startStopFrames.Add(firstTimeStampIdx);
		startStopFrames.Add(lastTimeStampIdx);
		firstTimeStampIdx = -1;
		lastTimeStampIdx = -1;
	}

	
	public void PlayFrame()
	{
		int frame = controller.GetCurrentFrameIter();
		int framesElapsed = 0;

		// Finds the segment holding the current frame. Even i is a recorded range; odd i is a gap
		// between sessions. framesElapsed counts the frames stored in earlier ranges, so it maps
		// global frame numbers into the packed frames list. Example: pairs [10,20],[30,35] and
		// frame 32 give framesElapsed 10 and a frame index of 32-30+10 = 12.
		for (int i = 0; i < startStopFrames.Count - 1; i++)
		{
			if (frame >= startStopFrames[i] && frame < startStopFrames[i + 1])
			{
				if (i % 2 == 0)
				{
					firstTimeStampIdx = startStopFrames[i];
					lastTimeStampIdx = startStopFrames[i + 1];
				}
				else
				{
					firstTimeStampIdx = -1;
					lastTimeStampIdx = -1;
				}
				break;
			}

			if (i % 2 == 0)
			{
				framesElapsed += startStopFrames[i + 1] - startStopFrames[i];
			}
		}

		if (startStopFrames.Count > 0)
		{
			bFirstFrameSet = frame >= startStopFrames[0];
			// Treated as the last frame one before the stop index, because interpolation needs
			// frame+1.
			bLastFrameSet = frame >= startStopFrames[startStopFrames.Count - 1] - 1;
		}
		else
		{
			bFirstFrameSet = true;
			bLastFrameSet = true;
		}
		
		// The frame is in a gap or outside every range, so the last state is kept and nothing
		// plays.
		if (firstTimeStampIdx == -1 || lastTimeStampIdx == -1) { }
		else if (frame - firstTimeStampIdx < 0)
		{
			lastFrameInterpolationState = FrameInterpolationState.BEFORE_PLAYBACK;
		}
		else if (frame >= lastTimeStampIdx - 1)
		{
			// The state guard makes the finish callbacks fire once per transition, not every
			// frame.
			if (lastFrameInterpolationState != FrameInterpolationState.AFTER_PLAYBACK)
			{
				if (OnFinished != null)
				{
					OnFinished();
				}
				if (bLastFrameSet)
				{
					FinishedPlayback();
				}
				lastFrameInterpolationState = FrameInterpolationState.AFTER_PLAYBACK;
			}
		}
		else
		{
			if (lastFrameInterpolationState != FrameInterpolationState.DURING_PLAYBACK)
			{
				if (OnStarted != null)
				{
					OnStarted();
				}
				if (bFirstFrameSet)
				{
					StartedPlayback();
				}
				lastFrameInterpolationState = FrameInterpolationState.DURING_PLAYBACK;
			}

			float timePassed = Time.time - controller.timestampAtStart;
			// Timestamps are indexed by the global frame number, not by the packed frames index.
			float[] localTimestamps = controller.frameTimestamps.ToArray();

			// Figure out in-between frame times
			float localTimeBetweenFrames = (localTimestamps[frame + 1] - localTimestamps[frame]);


			if (localTimeBetweenFrames > float.Epsilon) // guard against zero-length frames
			{
				// The fraction of the way from this frame's timestamp to the next. It is not
				// clamped, so it can fall outside 0..1.
				float interpbetweenframes = ((timePassed - localTimestamps[frame])/ localTimeBetweenFrames);
				
				Frame current = frames[frame - firstTimeStampIdx + framesElapsed];
				Frame next = frames[frame - firstTimeStampIdx + framesElapsed + 1];

				if (!bIgnoreResults)
				{
					Interpolate(current, next, interpbetweenframes, localTimeBetweenFrames);
				}
			}
		}
	}

	public virtual void StartedPlayback()
	{
		if (OnStartedPlayback != null)
		{
			OnStartedPlayback();
		}
	}

	public virtual void Interpolate(Frame current, Frame next, float interpolation, float frametime)
	{
	}

	public virtual void FinishedPlayback()
	{
		if (OnFinishedPlayback != null)
		{
			OnFinishedPlayback();
		}
	}

	public virtual void ReturnPhysics()
	{
	}

	public virtual void Read(BinaryReader bin)
	{
	}
	public virtual void Write(BinaryWriter bin)
	{
	}

	private float[] GetLocalTimestamps()
	{
		int totalFrameCount = 0;
		// Counts the frames across all recorded ranges so the list can be sized in one step.
		for (int i = 0; i < startStopFrames.Count; i += 2)
		{
			totalFrameCount += (startStopFrames[i + 1] - startStopFrames[i]);
		}

		List<float> localFrameTimestamps = new List<float>(totalFrameCount);
		for (int i = 0; i < startStopFrames.Count; i += 2)
		{
			localFrameTimestamps.AddRange(controller.frameTimestamps.GetRange(startStopFrames[i], startStopFrames[i + 1] - startStopFrames[i]));
		}

		return localFrameTimestamps.ToArray();
	}

	protected void ReadTimeStamps(BinaryReader bin, out int frameCount, out float[] timestamps)
	{
		// The ranges are stored as UInt16, so frame numbers above 65535 do not survive the round
		// trip.
		ReplayFunctions.ReadUInt16List(startStopFrames, bin);

		timestamps = GetLocalTimestamps();
		frameCount = timestamps.Length;
	}

	protected void WriteTimeStamps(BinaryWriter bin, out int frameCount, out float[] timestamps)
	{
		ReplayFunctions.WriteUInt16List(startStopFrames, bin);

		timestamps = GetLocalTimestamps();
		frameCount = timestamps.Length;		
	}

	public void StartRecording()
	{
		bRecordingActive = true;
	}

	public void EndRecording()
	{
		PushAnyPendingFrameIndexes();
		bRecordingActive = false;
	}

	public bool bRecordingActive
	{
		get
		{
			return _bRecordingActive;
		}
		private set
		{
			_bRecordingActive = value;
		}
	}
}
