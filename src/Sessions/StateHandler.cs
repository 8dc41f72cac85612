/*
 * A minimal state machine: each handler Execute replaces the current state with what that state's
 * Execute returns. A state that returns itself, as the base one does, stays current, and one that
 * returns null stops it.
 */
namespace Sessions
{
    class State<T>
    {
        public T Instance { get; set; }

        public State(T instance = default)
        {
            this.Instance = instance;
        }

        public virtual State<T> Execute()
        {
            return this;
        }
    }

    class StateHandler<T>
    {
        public State<T> currentState;

        public StateHandler(State<T> initialState = null)
        {
            this.currentState = initialState;
        }

        public virtual void Execute()
        {
            if (this.currentState != null)
                this.currentState = this.currentState.Execute();
        }
    }
}
