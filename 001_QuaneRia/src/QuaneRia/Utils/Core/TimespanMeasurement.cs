using System;

namespace QuaneRia.Utils.Core {

    /// <summary>
    /// Measures and displays lall life timespan of the object.
    /// </summary>
    internal class TimespanMeasurement : IDisposable {

        /// <summary>
        /// Disposing prints the milliseconds since construction, so a using block times its body.
        /// </summary>
        private string desc_;
        private DateTime start_;

        public TimespanMeasurement(string description){
            desc_ = description;
            start_ = System.DateTime.Now;
        }

        /// <summary>
        /// Displays the current time from the start of the scope!
        /// <example>
        /// using (TimespanMeasurement TMX = new TimespanMeasurement("Measurement")) 
        /// {
        ///     TMX.Display();
        ///     // do something...
        /// }
        /// </example>
        /// </summary>
        public void Display() {
            // The description is followed directly by the elapsed ms, with no separator between
            // them.
            Console.WriteLine("*** " + desc_ + (DateTime.Now - start_).TotalMilliseconds);
        }

        public void Dispose() {
            Display();
        }
    }
}
