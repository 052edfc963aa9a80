/*
 * Provides a polling state machine base: a subclass supplies ShouldContinue and a Coroutine
 * iterator, and Run keeps restarting that iterator while ShouldContinue returns true. Each yielded
 * YieldInstruction is executed against the machine's own AutoResetEvent, and any other yielded
 * value is ignored. State is read and written under a lock, and a write that changes the value
 * raises StateChanged with the old and new values. StateMatchesFlag treats state values as integer
 * bit flags.
 */
using System;
using System.Collections;
using System.Threading;

namespace PrintSpooling.Coroutines
{
	public class StateChangedEventArgs<TState> : EventArgs
	{
		public StateChangedEventArgs(TState newState)
		{
			OldState = default(TState);
			NewState = newState;
		}

		public StateChangedEventArgs(TState oldState, TState newState)
		{
			OldState = oldState;
			NewState = newState;
		}

		public TState NewState { get; set; }
		public TState OldState { get; set; }
	}

	public abstract class StateMachine<TState>
	{
		/// <summary>
		/// Runs once for each closed TState. Any type other than bool, int, byte or an enum makes
		/// the first use of the type throw TypeInitializationException, so Convert.ToInt32 in
		/// StateMatchesFlag gets a value it can convert.
		/// </summary>
		static StateMachine()
		{
			Type type = typeof (TState);

			if (type == typeof (bool)
				|| type == typeof (int)
				|| type == typeof (byte)
				|| type.IsEnum)
			{
			}
			else
			{
				string message = String.Format("The type parameter {0} must be an enumeration, int, byte or bool.", "TStateBase");
				throw new TypeInitializationException(typeof(StateMachine<TState>).FullName, new ArgumentException(message));
			}
		}

		protected StateMachine()
		{
			State = default(TState);
			isInitialized = true;
		}

		public TState State
		{
			get
			{
				TState result;
				lock (syncRoot)
				{
					result = state;
				}

				return result;
			}
			set
			{
				lock (syncRoot)
				{
					// The event fires inside the lock and before state is assigned, so a handler
					// that reads State on this thread still sees the old value.
					if (!Equals(state, value))
					{
						OnStateChanged(new StateChangedEventArgs<TState>(state, value));
					}

					state = value;
				}
			}
		}

		public void Run()
		{
			while (ShouldContinue())
			{
				// A fresh iterator is taken on each pass, so Coroutine runs again from its start
				// every time the loop goes round.
				IEnumerator enumerator = Coroutine();
				while (enumerator.MoveNext())
				{
					YieldInstruction instruction = enumerator.Current as YieldInstruction;
					if (instruction != null)
					{
						instruction.Execute(syncObject);
					}
				}
			}
		}

		public event EventHandler<StateChangedEventArgs<TState>> StateChanged;

		void OnStateChanged(StateChangedEventArgs<TState> e)
		{
			EventHandler<StateChangedEventArgs<TState>> eventHandler = StateChanged;
			if (eventHandler != null)
				eventHandler(this, e);
		}

		public bool StateMatchesFlag(TState flagValue)
		{
			return StateMatchesFlag(State, flagValue);
		}

		public static bool StateMatchesFlag(TState stateValue, TState flagValue)
		{
			int systemJobStatus = Convert.ToInt32(stateValue);
			int testValue = Convert.ToInt32(flagValue);
			// This is true only when every bit of flagValue is set in stateValue. For example,
			// state 6 and flag 4 give 6 & 4 = 4, which is true, while a flag of 0 always matches.
			return ((systemJobStatus & testValue) == testValue);
		}

		protected abstract bool ShouldContinue();
		protected abstract IEnumerator Coroutine();

		readonly AutoResetEvent syncObject = new AutoResetEvent(false);
		readonly object syncRoot = new object();
		bool isInitialized;
		TState state;
	}
}
