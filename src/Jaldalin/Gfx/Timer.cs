using Jaldalin.Utils;

namespace Jaldalin.Gfx
{
    /* 
     * class which works similar to java.util.Timer
     * but is otherwise specialised on image animation and doesn't run on its own thread
     * it depends on the process of the GFX class instead
     */
    public class Timer 
    {
        private TimerListener listener;

        private long startTime;

        private long interval;
        private int ticks;


        /* @param listener object which listens to timer */
        /* @param interval in ms */
        /* @param ticks usually -1 or 1; -1 for infinite ticks */
        public Timer(TimerListener listener, long interval, int ticks = 1)
        {
            this.listener = listener;
            // An interval of zero or less falls back to 1000 ms.
            this.interval = interval > 0 ? interval : 1000;
            // A tick count of zero becomes 1; -1 means infinite ticks.
            this.ticks = ticks != 0 ? ticks : 1;
        }

        public TimerListener getListener()
        {
            return listener;
        }

        public long getStartTime()
        {
            return startTime;
        }

        public long getStopTime()
        {
            // The stop time is the start plus one interval, for example 5000 + 250 = 5250.
            return startTime + interval;
        }

        public long getInterval()
        {
            return interval;
        }

        public int getTicks()
        {
            return ticks;
        }

        public void setStartTime(long startTime)
        {
            this.startTime = startTime;
        }

        public void setInterval(long interval)
        {
            // Values of zero or less are ignored, so the interval always stays positive.
            if (interval > 0)
            {
                this.interval = interval;
            }
        }

        public void setTicks(int ticks)
        {
            // Unlike the constructor, this setter stores 0 without any check.
            this.ticks = ticks;
        }

        /* send TimerEvent if listener has been set */
        public void processTimerEvent(int id)
        {
            if (listener != null)
            {
                // The event is built and handled only while a listener is set; otherwise nothing
                // happens.
                TimerEvent e = new TimerEvent(id, this);
                listener.handleTimerEvent(e);
                Debugger.flood(e.ToString());
            }
        }
    }
}
