/*
 * Turns a press held on this object into a Unit stream: a press starts a countdown that Update
 * runs down each frame, and a release or disabling cancels it.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
	/// <summary>
	/// 長押しの通知。threshold秒押し続けると1回、repeatなら離すまでinterval秒ごとにまた通知する
	/// </summary>
	public class ObservableLongPointerDownTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public bool repeat;
		public float threshold = 0.5f;
		public float interval = 0.1f;

		Subject<Unit> onLongPointerDown = new Subject<Unit>();
		bool pressed;
		float wait;	// 次の通知までの秒数

		public IObservable<Unit> OnLongPointerDownAsObservable()
		{
			return onLongPointerDown;
		}

		public void OnPointerDown(PointerEventData e)
		{
			pressed = true;
			wait = threshold;
		}

		public void OnPointerUp(PointerEventData e)
		{
			pressed = false;
		}

		void OnDisable()
		{
			pressed = false;
		}

		void Update()
		{
			if (!pressed) return;
			wait -= Time.deltaTime;
			if (wait > 0f) return;
			// Adding interval to what is left keeps the overshoot: if a frame leaves wait at -0.03
			// and interval is 0.1, the next call fires 0.07 s later.
			if (repeat) wait += interval; else pressed = false;
			onLongPointerDown.OnNext(Unit.Default);
		}
	}
}
