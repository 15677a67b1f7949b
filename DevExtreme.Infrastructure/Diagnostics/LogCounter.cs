/*
 * Named integer tally registered by Log.CreateCounter; callers raise it with Inc, and Log.Stop
 * prints it as message: value.
 */
namespace DevExtreme.Infrastructure.Diagnostics {
    public class LogCounter {

        int _counter;
        public readonly string Message;

        public int Value {
            get { return _counter; }
        }

        public LogCounter(string message) {
            Message = message;
            _counter = 0;
        }

        /// <summary>
        /// Any integer is added, so a negative increment lowers the count.
        /// </summary>
        public void Inc(int increment = 1) {
            _counter += increment;
        }

        public override string ToString() {
            return $"{ Message }: { _counter }";
        }
    }
}
