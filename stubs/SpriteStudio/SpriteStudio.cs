// Stand-in for the SpriteStudio 5 player: plays the animations the scene gives it at 60 frames a second and calls the game's user-data and play-end callbacks.
using System.Collections.Generic;
using UnityEngine;

public static class Library_SpriteStudio
{
	public delegate bool FunctionCallBackPlayEnd(GameObject objControl);
	public delegate void FunctionCallBackUserData(GameObject objControl, string PartsName, AnimationData AnimationDataParts, int AnimationNo,
		int FrameNoDecode, int FrameNoKeyData, KeyFrame.ValueUser.Data Data, bool FlagWayBack);

	// One animation: its length in frames and its user-data keys, each a frame and a number.
	public class AnimationData
	{
		public int length;
		public List<(int frame, int number)> keys = new List<(int, int)>();
	}

	public static class KeyFrame
	{
		public static class ValueUser
		{
			public class Data
			{
				public bool IsNumber;
				public int Number;
			}
		}
	}
}

public class Script_SpriteStudio_PartsRoot : MonoBehaviour
{
	public enum PlayStyle { NORMAL }

	// The animations by number, given by the scene.
	public Library_SpriteStudio.AnimationData[] animations = { };
	public Library_SpriteStudio.FunctionCallBackPlayEnd FunctionPlayEnd;
	public Library_SpriteStudio.FunctionCallBackUserData FunctionUserData;
	public int AnimationNo { get; set; }
	// 0 plays for ever.
	public int PlayTimes { get; set; }
	public float RateTimeAnimation { get; set; } = 1f;
	public bool hidden;

	Library_SpriteStudio.AnimationData current;
	bool playing, paused;
	float frame;
	int played, run;

	// A negative number or count, or a rate of 0, keeps the one set before.
	public void AnimationPlay(int no = -1, int times = -1, int frameInitial = -1, float rateTime = 0f, PlayStyle style = PlayStyle.NORMAL,
		string labelStart = "", int frameOffsetStart = int.MinValue, string labelEnd = "", int frameOffsetEnd = int.MaxValue)
	{
		if (no >= 0) AnimationNo = no;
		if (times >= 0) PlayTimes = times;
		if (rateTime > 0f) RateTimeAnimation = rateTime;
		current = AnimationNo < animations.Length ? animations[AnimationNo] : null;
		frame = frameInitial > 0 ? frameInitial : 0;
		played = 0;
		playing = true;
		paused = false;
		run++;
	}

	public void AnimationPause(bool pause) { paused = pause; }

	public void HideSetForce(bool hide, bool children, bool force) { hidden = hide; }

	void Update()
	{
		if (!playing || paused) return;
		GameObject control = transform.parent?.gameObject;
		if (current == null || current.length <= 0) { End(control); return; }
		int mine = run;
		float from = frame;
		frame += Time.deltaTime * 60f * RateTimeAnimation;
		while (true)
		{
			foreach (var k in current.keys.ToArray())
				if (k.frame >= from && k.frame < frame && k.frame < current.length && FunctionUserData != null)
				{
					var data = new Library_SpriteStudio.KeyFrame.ValueUser.Data { IsNumber = true, Number = k.number };
					FunctionUserData(control, name, current, AnimationNo, k.frame, k.frame, data, false);
					if (run != mine) return;
				}
			if (frame < current.length) return;
			if (PlayTimes > 0 && ++played >= PlayTimes) { End(control); return; }
			frame -= current.length;
			from = 0;
		}
	}

	// Stopped before the call, as the callback may start another animation.
	void End(GameObject control)
	{
		playing = false;
		FunctionPlayEnd?.Invoke(control);
	}
}
