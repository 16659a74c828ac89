// A table of handlers: one per (event, state); an event in a state without a handler is ignored
public class StateMachine
{
	public delegate void StateMachineEventHandler();

	private StateMachineEventHandler[,] _handlers;
	private int _state;

	public StateMachine(int nrOfStates, int nrOfEvents)
	{
		_handlers = new StateMachineEventHandler[nrOfEvents, nrOfStates];
	}

	public void AddEventHandler(int eventId, int stateId, StateMachineEventHandler handler)
	{
		_handlers[eventId, stateId] = handler;
	}

	public void HandleEvent(int eventId)
	{
		StateMachineEventHandler handler = _handlers[eventId, _state];
		if (handler != null)
		{
			handler();
		}
	}

	public int state
	{
		get { return _state; }
		set { _state = value; }
	}
}
