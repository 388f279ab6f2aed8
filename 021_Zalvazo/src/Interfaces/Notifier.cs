/*
 * Keeps an optional first handler plus a list of registered handlers and calls them in that order
 * on Broadcast; nothing is called for a null argument. List handlers run from a snapshot, so
 * registering or unregistering during a broadcast takes effect on the next one. Access-violation
 * and null-reference exceptions from list handlers are caught, so the remaining handlers still
 * run.
 */
using System.Collections.Generic;


namespace Zalvazo.Interfaces
{
    public class Notifier<TArgument> : INotify<TArgument>
	{
        /// <summary>
        /// This handler will be called before any other handlers
        /// then all other handlers will be called in the order they were registered
        /// </summary>
        public Handler<TArgument> OptionalFirstHandler
        {
            get { return optionalFirstHandler; }
            set { optionalFirstHandler = value; }
        }
        private Handler<TArgument> optionalFirstHandler = null;

        private List<Handler<TArgument>> handlers = new List<Handler<TArgument>>();
        /// <summary>
        /// Null handlers are ignored; the same handler may be added twice and is then called twice
        /// per broadcast.
        /// </summary>
        public void Register(Handler<TArgument> handler)
        {
            if (handler != null)
            {
                handlers.Add(handler);
            }
        }

        /// <summary>
        /// Removes one occurrence; removing an unregistered handler does nothing.
        /// </summary>
        public void Unregister(Handler<TArgument> handler)
        {
            handlers.Remove(handler);
        }

        public void Broadcast(TArgument argument)
        {
            // first handler should be called first before all else
            if (optionalFirstHandler != null && argument != null)
            {
                PR("Event first handler - " + optionalFirstHandler.Target + " : " + optionalFirstHandler.Method);
                // Unlike the list handlers, an exception from the first handler propagates and
                // stops the broadcast.
                optionalFirstHandler(argument);
            }

            // protect against garbage in the event queue
            foreach (Handler<TArgument> handler in handlers.ToArray())
            {

                try
                {
                    PR("Event - " + handler.Target + " : " + handler.Method);
                    if (handler != null && argument != null)
                    {
                        handler(argument);
                    }

                }
                catch (System.AccessViolationException)
                {
                    PR("Access Violation caught in - " + handler.Target + " : " + handler.Method + " : " + argument);
                }
                catch (System.NullReferenceException)
                {
                    PR("Null reference caught in - " + handler.Target + " : " + handler.Method + " : " + argument);
                }
            }
        }

        private void PR(string msg)
        {
        }
	}
}
