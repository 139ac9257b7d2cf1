/*
 * Two read-only event-argument carriers: one passes an opened TM connection to handlers, the other
 * a TMState value, each set once in its constructor.
 */
using System;

namespace VelnoBex.TMEvents
{
	public class OpenProjectEventArgs : EventArgs
	{
		private ITMConnection m_Connection;

		public ITMConnection Connection
		{
			get { return m_Connection; }
		}

		public OpenProjectEventArgs(ITMConnection connection)
		{
			m_Connection = connection;
		}
	}

    public class TMStateEventArgs : EventArgs
    {
        private VelnoBex.Data.TMState m_State;

        public VelnoBex.Data.TMState State
        {
            get { return m_State; }
        }

        public TMStateEventArgs(VelnoBex.Data.TMState state)
        {
            m_State = state;
        }
    }
}
