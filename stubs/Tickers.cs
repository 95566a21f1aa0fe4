// Small working replacement for the outside TeppichsTools.Time tickers, written from
// GameTimeController's calls.
namespace TeppichsTools.Time
{
    /// <summary>
    /// Counts down once; Tick returns true from the moment Remaining reaches 0, which it may pass.
    /// </summary>
    public class Ticker
    {
        public Ticker(float seconds)
        {
            Remaining = seconds;
        }

        public float Remaining { get; private set; }

        public bool Tick(float deltaTime)
        {
            Remaining -= deltaTime;
            return Remaining <= 0;
        }
    }

    /// <summary>
    /// Tick returns true when an interval runs out and starts the next one, keeping the overshoot.
    /// </summary>
    public class RepeatTicker
    {
        private readonly float interval;
        private float remaining;

        public RepeatTicker(float interval)
        {
            this.interval = remaining = interval;
        }

        public bool Tick(float deltaTime)
        {
            remaining -= deltaTime;
            if (remaining > 0)
            {
                return false;
            }

            remaining += interval;
            return true;
        }
    }
}
