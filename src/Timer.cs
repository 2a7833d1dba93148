/*
 * Countdown component that calls a method, chosen by name through its Delegate, with itself as the
 * argument when time runs out. startTimer arms it and Update counts down each frame. Firing
 * disarms it, so each start fires only once.
 */
using UnityEngine;

namespace simpleWWW
{
	public class Timer : MonoBehaviour
	{
		public delegate void onTimer(Timer timer);
		
		[SerializeField]
		private Delegate		_delegator				= new Delegate();
		
		private bool			_elapsed				= false;
		
		[SerializeField]
		private float			_timeRemain				= 0f;
		
		public bool elapsed
		{
			get { return _elapsed; }
			set { _elapsed = value; }
		}
		
		public float timeRemain
		{
			get { return _timeRemain; }
			set { _timeRemain = value; }
		}
		
		public Delegate delegator
		{
			get { return _delegator; }
		}		
		
		/// <summary>
		/// _elapsed works as the running flag, and while it is false the remaining time stays
		/// frozen.
		/// </summary>
		private void Update()
		{
			if (!_elapsed) 
			{
				return;
			}
			_timeRemain -= Time.deltaTime;
			if (_timeRemain <= 0f) 
			{
				onTimerEvent();
			}
		}
		
		private void onTimerEvent()
		{
			_elapsed = false;
			
			// The delegate is rebuilt from the stored target and name on every firing. The named
			// method must take a single Timer and return void.
			onTimer p = _delegator.createDelegate<onTimer>();
			if (p != null) 
			{
				p(this);
			}
		}
		
		public bool startTimer(float time)
		{
			if (time <= 0) 
			{
				return false;
			}
			_timeRemain = time;
			_elapsed = true;
			return true;
		}
		
		public void stopTimer()
		{
			_elapsed = false;
		}
		
		public void destroyTimer()
		{
			Destroy(this);
		}
		
		public void createMethodParameters()
		{
			_delegator.createMethodParamType();
			_delegator.addMethodParamType(typeof(Timer));
		}
	}
}
